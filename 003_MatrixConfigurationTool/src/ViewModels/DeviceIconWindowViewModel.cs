/*
 * Edits one device icon; saving calls the item's Save, and GetResult wraps the edited item only
 * after a save, otherwise returning null.
 */
namespace Matrix.ConfigurationTool.ViewModels
{
    using System.Diagnostics.CodeAnalysis;
    using Matrix.Common;

    internal sealed class DeviceIconWindowViewModel : EditorViewModel<DeviceIconViewModel>
    {
        public DeviceIconWindowViewModel(DeviceIconViewModel item) : base(item, ()=>item.Save())
        {
        }

        public DeviceIconEditResult GetResult()
        {
            return !this.IsSaved ?  null :  new DeviceIconEditResult(this.Item);
        }
    }
}
