/*
 * Immutable values for making a floorplan icon: a caption, a position rectangle, an image path,
 * and an optional restore id and user data. Only DataContext can change after construction.
 */
using System.Windows;

namespace Matrix.ConfigurationTool
{
    internal sealed class IconCreationParameters
    {
        public IconCreationParameters(string  caption,
                                      Rect    rectangle,
                                      string  imageFilePath,
                                      int?    restoreId = null,
                                      string userData   = null)
        {
            Caption       = caption;
            Rectangle     = rectangle;
            ImageFilePath = imageFilePath;
            UserData      = userData;
            RestoreId     = restoreId;
        }

        public string Caption { get; }

        public Rect Rectangle { get; }

        public string ImageFilePath { get; }

        public string UserData { get; }

        public int? RestoreId { get; }

        public object DataContext { get; set; }
    }
}
