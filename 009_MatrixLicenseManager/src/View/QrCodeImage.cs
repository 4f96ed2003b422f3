using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using QRCoder;

namespace Matrix.LicenseManager.View
{
    /// <summary>
    /// Draws a text as a QR code picture, with a logo in its middle when the logo file exists.
    /// </summary>
    internal static class QrCodeImage
    {
        private const int PixelsPerModule = 10;

        /// <summary>
        /// The QR code as a PNG file's bytes.
        /// </summary>
        public static byte[] CreatePng(string content, string logoPath)
        {
            using (var generator = new QRCodeGenerator())
            // The highest error correction keeps the code readable under the logo.
            using (var data = generator.CreateQrCode(content ?? string.Empty, QRCodeGenerator.ECCLevel.H))
            using (var code = new QRCode(data))
            using (var logo = File.Exists(logoPath) ? new Bitmap(logoPath) : null)
            using (var picture = code.GetGraphic(PixelsPerModule, Color.Black, Color.White, logo))
            using (var stream = new MemoryStream())
            {
                picture.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }
    }
}
