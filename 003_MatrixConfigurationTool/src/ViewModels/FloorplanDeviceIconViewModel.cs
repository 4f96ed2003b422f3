using Matrix.Common;

namespace Matrix.ConfigurationTool.ViewModels
{
    /// <summary>
    /// The icon of a point (device) on a floor-plan screen.
    /// </summary>
    internal sealed class FloorplanDeviceIconViewModel : FloorplanIconViewModel
    {
        public FloorplanDeviceIconViewModel(DbIcon icon, DbIconScreen iconScreen, string imageFilePath, FloorplanDeviceViewModel device)
            : base(icon, iconScreen, imageFilePath)
        {
            Device = device;
        }

        /// <summary>
        /// The device of the system tree; null when the system has no such device.
        /// </summary>
        public FloorplanDeviceViewModel Device { get; }
    }
}
