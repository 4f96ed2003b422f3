/*
 * Flags enum in which Offnormal (3) and Partial (7) both include Available (1), so
 * HasFlag(Available) holds for each of them.
 */
namespace Matrix.Workstation.Commands
{
    
    [System.Flags]
    public enum SystemSilenceMode
    {
        None = 0,
        Available = 1,
        Offnormal = 3,
        Partial = 7,
        Nothing = 8,
        Panel = 16,
        FieldDevices = 32,
        Nac = 64
    }
}
