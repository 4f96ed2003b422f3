/*
 * A narrow wrapper over an Icon that the data-context proxy writes through. Each setter assigns
 * one icon property, and the colour setters convert the WPF Color with ToWin32 before passing it
 * on.
 */
using System.Windows.Media;
using Honeywell.Ldc.Ui;
using Matrix.Common;

namespace Matrix.ConfigurationTool
{
    internal sealed class IconDecorator
    {
        public IconDecorator(Icon icon)
        {
            Icon = icon;
        }

        private Icon Icon { get; }

        public void SetImageFilePath(string filePath)
        {
            Icon.Image = filePath;
        }

        public void SetCaption(string caption)
        {
            Icon.Caption = caption;
        }

        /// <summary>
        /// The flag and colour go to the icon together, so a colour is passed even when the tint is
        /// turned off.
        /// </summary>
        public void SetTint(bool enabled,
                            Color color)
        {
            Icon.SetTint(enabled, color.ToWin32());
        }

        public void SetLineColor(Color color)
        {
            Icon.LineColor = color.ToWin32();
        }

        public void SetFooter1(string text)
        {
            Icon.Footer1 = text;
        }

        public void SetOutline(bool enabled, Color color)
        {
            Icon.SetOutline(enabled, color.ToWin32());
        }

        public void SetAlpha(byte alpha)
        {
            Icon.Alpha = alpha;
        }
    }
}
