using System;

namespace Matrix.ConfigurationTool.ViewModels
{
    /// <summary>
    /// The edit mode for a device.
    /// </summary>
    [Flags]
    public enum DeviceEditMode
    {
        /// <summary>
        /// Values nest as bits: Icon (3) includes Device (1), and CopyIcon (7) includes both.
        /// </summary>
        Device = 1,
        Icon = 3,
        CopyIcon = 7
    }
}
