namespace Matrix.Common
{
    /// <summary>
    /// Twips, the unit that column widths are saved in, and device-independent pixels: 15 twips to a
    /// pixel (1440 to the inch, 96 pixels to the inch).
    /// </summary>
    public static class TwipsExtensions
    {
        private const int TwipsPerPixel = 15;

        public static double FromTwips(this int twips) => (double)twips / TwipsPerPixel;

        public static int ToTwips(this int pixels) => pixels * TwipsPerPixel;
    }
}
