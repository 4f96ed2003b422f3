/*
 * Smoke control device kinds: a fan, a damper or an operation.
 */
namespace Matrix.Workstation.ViewModels
{
    
    public enum SmokeControlDeviceType
    {
        Fan,
        Damper,
        Operation
    }
}
