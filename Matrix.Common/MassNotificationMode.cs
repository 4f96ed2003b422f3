namespace Matrix.Common
{
    /// <summary>
    /// How a system takes part in mass notification; None (also NONE, Off, Disabled, Default) when it
    /// does not.
    /// </summary>
    public enum MassNotificationMode
    {
        None = 0,
        NONE = None,
        Off = None,
        Disabled = None,
        Default = None,

        /// <summary>Activations end (reset) on their own when their cause clears.</summary>
        NonLatching = 1,

        /// <summary>Notification appliance circuits (CP 390/460) sound it; function zones 20 and 21
        /// ask for the reset.</summary>
        NotificationAppliance = 2,

        /// <summary>Sounder bases (CP 574) sound it; an active function zone 20 suppresses fire
        /// protection.</summary>
        FunctionZone = 3,

        /// <summary>Events start it, and telephone inputs page it.</summary>
        ActiveEventTriggered = 4
    }
}
