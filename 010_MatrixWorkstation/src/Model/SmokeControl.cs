namespace Matrix.Workstation
{
    /// <summary>
    /// The last command sent to a smoke-control device (its mode).
    /// </summary>
    public sealed class SmokeControlDeviceCommand
    {
        public int DeviceID { get; set; }

        public int LastCommand { get; set; }
    }

    /// <summary>
    /// Where a smoke-control device stands in its building schematic.
    /// </summary>
    public sealed class SmokeControlDevices
    {
        public int DeviceID { get; set; }

        public int FloorID { get; set; }

        public int FloorAreaID { get; set; }

        public int ZoneID { get; set; }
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
