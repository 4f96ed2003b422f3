/*
 * The command values reuse the device mode numbers: None is 0, Auto 1, On 2 and Off 3.
 */
namespace Matrix.Workstation.ViewModels
{
    
    public enum SmokeControlDeviceCommandTypes
    {
        None = 0,
        Auto = (int)SmokeControlDeviceMode.Auto,
        On = (int)SmokeControlDeviceMode.Switch2Command,
        Off = (int)SmokeControlDeviceMode.Switch3Command
    }
}
