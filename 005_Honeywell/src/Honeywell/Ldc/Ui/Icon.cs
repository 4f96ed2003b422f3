/*
 * Gives typed access to an icon element. Each getter calls an exported icon_ function on the
 * wrapped pointer, and each setter calls its counterpart ending in 2, so a change reaches the
 * native icon at once and no state is kept in managed memory. Colours cross the boundary as uint
 * but are exposed as int, so getters, setters and Set* methods reinterpret the bits rather than
 * range-check them. Each Set* method pairs an on/off flag with its values; the blink setters take
 * only a flag.
 */
using System;
using System.Runtime.CompilerServices;
using Draw;
using static Draw.Exports;

namespace Honeywell.Ldc.Ui
{
    public class Icon : Element
    {
        /// <summary>
        /// Being private, this constructor cannot be called from outside the class. It passes
        /// IntPtr.Zero, so element_ starts null.
        /// </summary>
        private Icon() : base(IntPtr.Zero)
        {
        }

        /// <summary>
        /// Nothing here checks that the pointer is an icon element. Element.IsIcon can test that
        /// before the icon_ exports are used.
        /// </summary>
        public Icon(IntPtr value) : base(value)
        {
        }

        public unsafe double Left
        {
            get
            {
                return icon_left(element_);
            }
            set
            {
                icon_left2(element_, value);
            }
        }

        public unsafe double Top
        {
            get
            {
                return icon_top(element_);
            }
            set
            {
                icon_top2(element_, value);
            }
        }

        public unsafe double Width
        {
            get
            {
                return icon_width(element_);
            }
            set
            {
                icon_width2(element_, value);
            }
        }

        public unsafe double Height
        {
            get
            {
                return icon_height(element_);
            }
            set
            {
                icon_height2(element_, value);
            }
        }

        public unsafe string UserData
        {
            get
            {
                return icon_user_data(element_);
            }
            set
            {
                icon_user_data2(element_, value);
            }
        }

        public unsafe string Caption
        {
            get
            {
                return icon_caption(element_);
            }
            set
            {
                icon_caption2(element_, value);
            }
        }

        public unsafe string Image
        {
            get
            {
                return icon_image(element_);
            }
            set
            {
                icon_image2(element_, value);
            }
        }

        public unsafe string LeftImage
        {
            get
            {
                return icon_left_image(element_);
            }
            set
            {
                icon_left_image2(element_, value);
            }
        }

        public unsafe string Footer1
        {
            get
            {
                return icon_footer1(element_);
            }
            set
            {
                icon_footer1_2(element_, value);
            }
        }

        public unsafe string Footer2
        {
            get
            {
                return icon_footer2(element_);
            }
            set
            {
                icon_footer2_2(element_, value);
            }
        }

        public unsafe string InnerText
        {
            get
            {
                return icon_inner_text(element_);
            }
            set
            {
                icon_inner_text2(element_, value);
            }
        }

        public unsafe int LineColor
        {
            get
            {
                // The native uint is cast to int without a check, so 0xFFFFFFFF reads as -1 and is
                // written back the same way, keeping every bit.
                return (int)icon_line_color(element_);
            }
            set
            {
                icon_line_color2(element_, (uint)value);
            }
        }

        public unsafe bool LineTransparent
        {
            get
            {
                return icon_line_transparent(element_);
            }
            set
            {
                icon_line_transparent2(element_, value);
            }
        }

        /// <summary>
        /// As a byte, Alpha is limited to 0 through 255.
        /// </summary>
        public unsafe byte Alpha
        {
            get
            {
                return icon_alpha(element_);
            }
            set
            {
                icon_alpha2(element_, value);
            }
        }

        public unsafe bool Visible
        {
            get
            {
                return icon_visible(element_);
            }
            set
            {
                icon_visible2(element_, value);
            }
        }

        /// <summary>
        /// Colours are BGR ints, as for the area; the flag turns the effect on or off.
        /// </summary>
        public unsafe void SetTint(bool enabled, int color)
        {
            // The cast keeps the bits, so a colour of -1 reaches native code as 0xFFFFFFFF.
            icon_set_tint(element_, enabled, (uint)color);
        }

        public unsafe void SetOutline(bool enabled, int color)
        {
            icon_set_outline(element_, enabled, (uint)color);
        }

        public unsafe void SetFillRect(bool enabled, int color)
        {
            icon_set_fill_rect(element_, enabled, (uint)color);
        }

        public unsafe void SetBlinkTint(bool blink)
        {
            icon_set_blink_tint(element_, blink);
        }

        public unsafe void SetBlinkOutline(bool blink)
        {
            icon_set_blink_outline(element_, blink);
        }

        public unsafe void SetExpandbox(bool enabled, int color, int width)
        {
            // The width is passed through unchanged, together with the reinterpreted colour.
            icon_set_expandbox(element_, enabled, (uint)color, width);
        }

        /// <summary>
        /// Makes this icon the area's only selected element.
        /// </summary>
        public unsafe void Select()
        {
            // Unlike Element.Select(bool), this takes no flag and goes through icon_select.
            icon_select(element_);
        }
    }
}
