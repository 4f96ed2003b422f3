namespace Matrix.Common
{
    /// <summary>
    /// A row of SmokeControlDeviceTimeOut: a start point of the weekly smoke-control test, the
    /// hours that the test runs and when it expires ("dd MMM yyyy hh:mm:ss tt", invariant).
    /// </summary>
    public struct DbSmokeControlDeviceTimeOut
    {
        public int DeviceID { get; set; }

        public int SCSTimeOut { get; set; }

        public string Expiry { get; set; }
    }

    /// <summary>
    /// A row of SmokeControlDeviceCommand: the last command (mode) sent to a smoke-control device and
    /// when ("dd MMM yyyy hh:mm:ss tt", invariant).
    /// </summary>
    public struct DbSmokeControlDeviceCommand
    {
        public int DeviceId { get; set; }

        public int LastCommand { get; set; }

        public string LastCommandTime { get; set; }
    }

    /// <summary>
    /// A row of SmokeControlWidgetConfiguration: the texts and colours (Win32) of the widgets of one
    /// smoke-control device type. Operations keep Pressurize/Exhaust in the On/Off LED fields.
    /// </summary>
    public struct DbSmokeControlWidgetConfiguration
    {
        public int Id { get; set; }

        public string Description { get; set; }

        public int ResId { get; set; }

        public int DeviceType { get; set; }

        public string OnLEDText { get; set; }

        public int OnLEDColor { get; set; }

        public string OffLEDText { get; set; }

        public int OffLEDColor { get; set; }

        public string NormalLEDText { get; set; }

        public int NormalLEDColor { get; set; }

        public string FaultLEDText { get; set; }

        public int FaultLEDColor { get; set; }

        public string Switch4LEDText { get; set; }

        public int Switch4LEDColor { get; set; }

        public string AutoButtonText { get; set; }

        public string OnButtonText { get; set; }

        public string OffButtonText { get; set; }

        public string Switch4ButtonText { get; set; }
    }
}

namespace Matrix.Common.Db
{
    /// <summary>The way a smoke-control fan blows; its name completes the fan's image name.</summary>
    public enum SmokeControlDeviceDirectionEnum
    {
        Left,
        Right,
        Up,
        Down
    }
}
