namespace Matrix.Common
{
    public static class ColorExtensions
    {
        /// <summary>
        /// The Win32 colour value (0x00BBGGRR) that the data files and the drawing engine keep;
        /// the alpha is dropped.
        /// </summary>
        public static int ToWin32(this System.Windows.Media.Color color)
        {
            return color.R | color.G << 8 | color.B << 16;
        }

        /// <summary>
        /// The colour of a Win32 colour value (0x00BBGGRR), opaque.
        /// </summary>
        public static System.Windows.Media.Color ToColor(this int value)
        {
            return System.Windows.Media.Color.FromRgb((byte)value, (byte)(value >> 8), (byte)(value >> 16));
        }

        /// <summary>
        /// The same colour as a System.Drawing colour, as the WinForms colour dialog takes it.
        /// </summary>
        public static System.Drawing.Color ToDrawingColor(this System.Windows.Media.Color color)
        {
            return System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
        }
    }
}
