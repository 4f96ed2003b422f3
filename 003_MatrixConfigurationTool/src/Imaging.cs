/*
 * Loads an image file only to ask ImageAnimator whether it can animate, disposing the image
 * afterwards.
 */
using System.Drawing;

namespace Matrix.ConfigurationTool
{
    internal static class Imaging
    {
        public static bool IsAnimated(string imageFilePath)
        {
            using (Image image = Image.FromFile(imageFilePath))
            {
                return ImageAnimator.CanAnimate(image);
            }
        }
    }
}
