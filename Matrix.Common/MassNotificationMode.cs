namespace Matrix.Common
{
    /// <summary>
    /// How a system takes part in mass notification; None (Disabled) when it does not.
    /// </summary>
    public enum MassNotificationMode
    {
        None = 0,
        Disabled = None
    }
}
