/*
 * Choice item for a smoke control device direction, labelled with the given name unchanged.
 */
using Matrix.Common.Db;

namespace Matrix.ConfigurationTool.ViewModels
{
    internal sealed class SmokeControlDeviceDirectionModel : NamedEnumViewModel<SmokeControlDeviceDirectionEnum>
    {
        public SmokeControlDeviceDirectionModel(SmokeControlDeviceDirectionEnum value, string name) : base(value, name)
        {
        }
    }
}
