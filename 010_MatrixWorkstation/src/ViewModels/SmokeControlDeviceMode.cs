/*
 * Mirrors SmokeControlOperationMode value for value from 1 to 4, so casting between the two enums
 * keeps each meaning.
 */
namespace Matrix.Workstation.ViewModels
{
    
    public enum SmokeControlDeviceMode
    {
        Auto = (int)SmokeControlOperationMode.Auto,
        Switch2Command = (int)SmokeControlOperationMode.Switch2,
        Switch3Command = (int)SmokeControlOperationMode.Switch3,
        Switch4Command = (int)SmokeControlOperationMode.Switch4
    }
}
