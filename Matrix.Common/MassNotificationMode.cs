namespace Matrix.Common
{
    /// <summary>
    /// How a system takes part in mass notification; None when it does not.
    /// </summary>
    public enum MassNotificationMode
    {
        None = 0,

        /// <summary>Activations end (reset) on their own when their cause clears.</summary>
        NonLatching = 1
    }
}
