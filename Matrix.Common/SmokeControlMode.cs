namespace Matrix.Common
{
    /// <summary>
    /// How a system runs smoke control: None when the workstation is no dedicated smoke-control
    /// station.
    /// </summary>
    public enum SmokeControlMode
    {
        None = 0,

        /// <summary>The workstation is a dedicated smoke-control station that monitors the field too.</summary>
        DedicatedSmokeControlAndFieldMonitoring = 1
    }
}
