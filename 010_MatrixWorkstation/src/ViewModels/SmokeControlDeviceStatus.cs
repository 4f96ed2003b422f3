/*
 * The device position is either on or open, or off or closed.
 */
namespace Matrix.Workstation.ViewModels
{
    
    public enum SmokeControlDeviceStatus
    {
        On_Open,
        Off_Close
    }
}
