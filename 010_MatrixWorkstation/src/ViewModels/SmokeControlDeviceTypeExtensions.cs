using Matrix.Common.Db;

namespace Matrix.Workstation.ViewModels
{
    /// <summary>
    /// The names of the smoke-control kinds, as their images are named (SmokeControl_Fan.png ...).
    /// </summary>
    internal static class SmokeControlDeviceTypeExtensions
    {
        public static string ToName(this SmokeControlDeviceType type) => type.ToString();

        /// <summary>The kind of a smoke-control device type; for any other type, its description.</summary>
        public static string ToName(this DeviceType type)
        {
            switch (type.Id)
            {
                case DeviceType.SmokeControl_Fan:
                    return SmokeControlDeviceType.Fan.ToName();
                case DeviceType.SmokeControl_Damper:
                    return SmokeControlDeviceType.Damper.ToName();
                case DeviceType.SmokeControl_Operation:
                    return SmokeControlDeviceType.Operation.ToName();
                default:
                    return type.Description;
            }
        }
    }
}
