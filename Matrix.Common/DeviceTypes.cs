namespace Matrix.Common
{
    /// <summary>The device types (ids of the catalog's DeviceType table) that the panel importers give to points by their class.</summary>
    public enum DeviceTypes
    {
        DT_AUTO_ZONE = 1,
        DT_LOGIC_ZONE = 2,
        DT_FORCED_ZONE = 3,
        DT_SPEAKER = 4,
        DT_SPEAKER_CIRCUIT = 5,
        DT_PRERECORD_ANNUNCIATOR = 6,
        DT_PANEL_TROUBLE_SUMMARY_POINT = 7
    }

    /// <summary>The Matrix device types that have no panel counterpart.</summary>
    public enum MatrixDeviceTypes
    {
        /// <summary>A point whose panel type has no Matrix type (Db.DeviceType.DeviceTypeUnavailable).</summary>
        NotSupported = 0
    }
}
