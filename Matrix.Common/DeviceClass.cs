namespace Matrix.Common
{
    /// <summary>
    /// The device types that a device (DbDevice.DeviceType) and a default device icon are kept
    /// under. The panels' own type codes are not in the source, so apart from Undefined (0) the
    /// numbers are the suite's own; a type without a member here is written as its number.
    /// </summary>
    public enum DeviceClass
    {
        Undefined = 0,
        Smoke = 1,
        DuctSmoke = 2,
        Heat = 3,
        Gas = 4,
        Vesda = 5,
        VesdaSupervisory = 6,
        MonitorModule = 7,
        MonitorModuleMCP = 8,
        ZoneMonitorModuleSupervisory = 9,
        ZoneMonitorModuleSupervisoryLatching = 10,
        Security = 11,
        Sprinkler = 12,
        Supervisory = 13,
        Waterflow = 14,
        Zone = 15,
        Medical = 16
    }
}
