namespace Matrix.Workstation
{
    /// <summary>
    /// The last command sent to a smoke-control device (its mode).
    /// </summary>
    public sealed class SmokeControlDeviceCommand
    {
        public int DeviceID { get; set; }

        public int LastCommand { get; set; }

        public System.DateTime LastCommandTime { get; set; }
    }

    /// <summary>
    /// A smoke-control device (fan, damper or operation): where it stands in its building schematic,
    /// the points that switch it and report it (switch 2 on/open, switch 3 off/closed, switch 4 an
    /// operation's third mode; the fault and normal indicators), and the texts and colours (Win32)
    /// of its widget. A point's id is its DeviceId, 0 when none is set.
    /// </summary>
    public sealed class SmokeControlDevices
    {
        public int DeviceID { get; set; }

        public int FloorID { get; set; }

        public int FloorAreaID { get; set; }

        /// <summary>The SmokeControlZone that the device operates, 0 for none.</summary>
        public int ZoneId { get; set; }

        /// <summary>The way a fan blows (SmokeControlDeviceDirectionEnum).</summary>
        public int Direction { get; set; }

        public bool IsControlEnabled { get; set; }

        public IDevice Switch2ControlDevice { get; set; }

        public IDevice Switch2MonitorDevice { get; set; }

        public IDevice Switch3ControlDevice { get; set; }

        public IDevice Switch3MonitorDevice { get; set; }

        public IDevice Switch4ControlDevice { get; set; }

        public IDevice Switch4MonitorDevice { get; set; }

        public IDevice FaultIndictorDevice { get; set; }

        public IDevice NormalIndictorDevice { get; set; }

        public int Switch2ControlDeviceID => Switch2ControlDevice?.DeviceId ?? 0;

        public int Switch2MonitorDeviceID => Switch2MonitorDevice?.DeviceId ?? 0;

        public int Switch3ControlDeviceID => Switch3ControlDevice?.DeviceId ?? 0;

        public int Switch3MonitorDeviceID => Switch3MonitorDevice?.DeviceId ?? 0;

        public int Switch4ControlDeviceID => Switch4ControlDevice?.DeviceId ?? 0;

        public int Switch4MonitorDeviceID => Switch4MonitorDevice?.DeviceId ?? 0;

        public int FaultIndictorDeviceID => FaultIndictorDevice?.DeviceId ?? 0;

        public int NormalIndictorDeviceID => NormalIndictorDevice?.DeviceId ?? 0;

        /// <summary>The names of the modes: switch 1 is Auto.</summary>
        public string Switch1Text { get; set; }

        public string Switch2Text { get; set; }

        public string Switch3Text { get; set; }

        /// <summary>Empty when the device has no fourth mode.</summary>
        public string Switch4Text { get; set; }

        public string Switch2LEDText { get; set; }

        public string Switch3LEDText { get; set; }

        public string Switch4LEDText { get; set; }

        public string NormalLEDText { get; set; }

        public string FaultLEDText { get; set; }

        public int Switch2LEDColor { get; set; }

        public int Switch3LEDColor { get; set; }

        public int Switch4LEDColor { get; set; }

        public int NormalLEDColor { get; set; }

        public int FaultLEDColor { get; set; }
    }

    /// <summary>
    /// A start point of the weekly smoke-control test: the hours the test runs and when it expires.
    /// </summary>
    public sealed class SmokeControlTimeOutDevices
    {
        public int DeviceID { get; set; }

        public int SCSTimeOut { get; set; }

        public string Expiry { get; set; }
    }
}
