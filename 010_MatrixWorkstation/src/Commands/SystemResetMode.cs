/*
 * Flags enum in which Offnormal (3), MassNotification (7) and Partial (11) all include Available's
 * bit 1.
 */
namespace Matrix.Workstation.Commands
{
    [System.Flags]
    
    public enum SystemResetMode
    {
        None = 0,

        Available = 1,
        Offnormal = 3,

        MassNotification = 7,
        Partial = 11,
        /// <summary>
        /// The combination is 7 | 11, which equals 15.
        /// </summary>
        MassNotificationPartial = MassNotification | Partial,
        Nothing = 16,
        Panel = 32,
        FieldDevices = 64,
        Nac = 128
    }
}
