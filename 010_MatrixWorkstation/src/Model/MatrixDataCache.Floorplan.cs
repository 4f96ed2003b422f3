using Matrix.Common;

namespace Matrix.Workstation
{
    public partial interface IMatrixDataCache
    {
        /// <summary>Win32 colours (0x00BBGGRR) of the floor plans.</summary>
        int BackgroundColor { get; }

        int ForegroundColor { get; }

        /// <summary>The border of the navigation areas; null when the system keeps the default.</summary>
        int? NavigationAreaBorderColor { get; }

        /// <summary>The zoom of an icon on the floor plans, in percent.</summary>
        int IconZoomLevel { get; }

        DeviceLabelFormat DeviceIconLabelFormat { get; }
    }

    /// <summary>
    /// The floor-plan options of the system.
    /// </summary>
    public sealed partial class MatrixDataCache
    {
        public int BackgroundColor => MatrixData.FloorplanBackgroundColor;

        public int ForegroundColor => MatrixData.FloorplanForegroundColor;

        public int? NavigationAreaBorderColor => MatrixData.NavigationAreaDisplay == NavigationAreaDisplay.Custom ? MatrixData.NavigationAreaBorderColor : (int?)null;

        public int IconZoomLevel => MatrixData.IconZoom;

        public DeviceLabelFormat DeviceIconLabelFormat => new DeviceLabelFormat(MatrixData.IconNetworkDisplay, MatrixData.IconNodeDisplay, MatrixData.IconDeviceDisplay);
    }
}
