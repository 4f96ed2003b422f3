/*
 * A smoke control device is either Normal or in Fault.
 */
namespace Matrix.Workstation.ViewModels
{
    
    public enum SmokeControlDeviceState
    {
        Normal,
        Fault
    }
}
