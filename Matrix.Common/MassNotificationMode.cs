namespace Matrix.Common
{
    /// <summary>
    /// How a system takes part in mass notification; None (also Off, Disabled, Default) when it
    /// does not.
    /// </summary>
    public enum MassNotificationMode
    {
        None = 0,
        Off = None,
        Disabled = None,
        Default = None,

        /// <summary>Activations end (reset) on their own when their cause clears.</summary>
        NonLatching = 1
    }
}
