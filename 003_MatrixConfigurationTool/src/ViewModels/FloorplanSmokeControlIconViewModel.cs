/*
 * A floorplan icon type for smoke control that adds no members of its own. Both constructors pass
 * their arguments unchanged to FloorplanIconViewModel: one builds from database icon records, the
 * other from an explicit id, position, size, caption and image.
 */
namespace Matrix.ConfigurationTool.ViewModels
{
    using Matrix.Common;

    internal sealed class FloorplanSmokeControlIconViewModel : FloorplanIconViewModel
    {
        public FloorplanSmokeControlIconViewModel(DbIcon icon, DbIconScreen iconScreen, string imageFilePath) 
            : base(icon, iconScreen, imageFilePath)
        {
        }

        public FloorplanSmokeControlIconViewModel(int iconId, double left, double top, double width, double height, string caption, string imageFilePath)
            : base(iconId, left, top, width, height, caption, imageFilePath)
        {
        }
    }
}
