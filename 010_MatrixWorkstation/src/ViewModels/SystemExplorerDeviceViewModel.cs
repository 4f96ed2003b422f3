/*
 * Bindable row for one device in a node's device list, holding the model, its key and display
 * text. Only Alias raises change notifications, so the other setters must be assigned before the
 * row is shown, as the node entry does in its object initializer.
 */
using System.Linq;

namespace Matrix.Workstation.ViewModels
{
    internal sealed class SystemExplorerDeviceViewModel : Prism.Mvvm.BindableBase
    {
        private string _alias;

        public SystemExplorerDeviceViewModel(string key, DeviceContextMenuViewModelFactory deviceContextMenuViewModelFactory, IDevice model)
        {
            this.Key = key;
            this.DeviceContextMenuViewModelFactory = deviceContextMenuViewModelFactory;
            this.Model = model;
        }

        public IDevice Model { get; }

        public string Key { get; }

        public int ScreenId { get; set; }

        public string Alias
        {
            get => this._alias;
            set => this.SetProperty(ref this._alias, value);
        }

        public string DeviceType { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Each read calls the factory again for the device and its first event, or that sequence's
        /// default when it has none, so callers get a fresh menu every time.
        /// </summary>
        public IDeviceContextMenuViewModel Context => this.DeviceContextMenuViewModelFactory.Create(this.Model, this.Model.Events.FirstOrDefault(), null);

        private DeviceContextMenuViewModelFactory DeviceContextMenuViewModelFactory { get; }
    }
}
