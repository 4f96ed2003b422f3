/*
 * Converts a System.Drawing image to a WPF BitmapImage by saving it as PNG into memory and
 * decoding it back.
 */
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;

namespace System.Drawing
{
    public static class ImageExtensions
    {
        /// <summary>
        /// The image as a frozen WPF image, copied through a PNG in memory.
        /// </summary>
        public static BitmapImage ToBitmapImage(this Image image)
        {
            using (var stream = new MemoryStream())
            {
                image.Save(stream, ImageFormat.Png);
                stream.Position = 0;
                var bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                // OnLoad decodes the whole stream during EndInit, so the image stays valid after
                // the stream is disposed.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.StreamSource = stream;
                bitmapImage.EndInit();
                bitmapImage.Freeze();
                return bitmapImage;
            }
        }
    }
}
