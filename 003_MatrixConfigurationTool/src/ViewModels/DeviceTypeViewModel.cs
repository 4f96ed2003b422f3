/*
 * Presents a device type as its Id and a description translated using NumDescription as the
 * resource number.
 */
namespace Matrix.ConfigurationTool.ViewModels
{
    using Matrix.Common;
    using Matrix.Common.Db;

    internal sealed class DeviceTypeViewModel : NamedValueViewModel
    {
        public DeviceTypeViewModel(DeviceType deviceType)
            : base(deviceType.Id, deviceType.Description.Translate(deviceType.NumDescription))
        {
        }
    }
}
