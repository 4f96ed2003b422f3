/*
 * Wraps a pointer to a native drawing element and reads its id, type, fill settings and object id.
 * Each property calls an exported native function on that pointer at the time it is read, so no
 * value is cached. The pointer is stored as given and is never freed here. Icon and IconEventArgs
 * reach the native element through the protected element_ field.
 */
using System;
using System.Runtime.CompilerServices;
using Draw;
using static Draw.Exports;

namespace Honeywell.Ldc.Ui
{
    public class Element
    {
        /// <summary>
        /// Only stores the pointer. An IntPtr.Zero argument leaves element_ null, and any later
        /// property read then dereferences it.
        /// </summary>
        public unsafe Element(IntPtr element)
        {
            element_ = (global::Draw.IElement*)element.ToPointer();
        }

        public unsafe int Id
        {
            get
            {
                // Reads the int at the very start of the native element directly, rather than
                // calling an export as the other properties do.
                return *(int*)element_;
            }
        }

        public unsafe System.IntPtr Handle
        {
            get
            {
                return (System.IntPtr)element_;
            }
        }

        /// <summary>
        /// Swaps the wrapped pointer, so one wrapper can be pointed at a different native element
        /// without being rebuilt.
        /// </summary>
        public unsafe void native_handle(global::Draw.IElement* value)
        {
            element_ = value;
        }

        public unsafe global::Draw.IElement* native_handle()
        {
            return element_;
        }

        public unsafe ElementTypeEnum Type
        {
            get
            {
                return (ElementTypeEnum)element_type(element_);
            }
        }

        /// <summary>
        /// True for both icon kinds: an icon with caption and image, and a plain icon rectangle.
        /// </summary>
        public bool IsIcon
        {
            get
            {
                // Type is read twice here, and each read is a separate native call.
                return Type == ElementTypeEnum.ET_ICON || Type == ElementTypeEnum.ET_ICON_RECT;
            }
        }

        public unsafe bool FillOpacity
        {
            get
            {
                return element_fill_opacity(element_);
            }
        }

        public unsafe int FillColor
        {
            get
            {
                return (int)element_fill_color(element_);
            }
        }

        public unsafe HatchStyleEnum HatchStyle
        {
            get
            {
                return (HatchStyleEnum)element_hatch_style(element_);
            }
        }

        public unsafe int ObjectId
        {
            get
            {
                return element_object_id(element_);
            }
        }

        /// <summary>
        /// Adds the element to the area's selection, or with false takes it out; the rest of the
        /// selection stays.
        /// </summary>
        public unsafe void Select(bool select)
        {
            element_select(element_, select);
        }

        protected unsafe global::Draw.IElement* element_;
    }
}
