using System;
using System.Drawing;

namespace Matrix.Common.Ui
{
    /// <summary>
    /// The display scaling of the screen the programs run on.
    /// </summary>
    public static class DpiScaling
    {
        /// <summary>
        /// Whether the display is at the normal size (100 %, 96 dots per inch), which the floor
        /// plans are drawn for.
        /// </summary>
        public static bool IsDefault
        {
            get
            {
                using (var graphics = Graphics.FromHwnd(IntPtr.Zero))
                    return graphics.DpiX == 96 && graphics.DpiY == 96;
            }
        }
    }
}
