/*
 * Modes are numbered from 1, so the default value 0 matches no member.
 */
namespace Matrix.Workstation.ViewModels
{
    
    public enum SmokeControlOperationMode
    {
        Auto = 1,
        Switch2 = 2,
        Switch3 = 3,
        Switch4 = 4
    }
}
