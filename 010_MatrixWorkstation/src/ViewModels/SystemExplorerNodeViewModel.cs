/*
 * System explorer entry for one network node, captioned by its description or, through
 * DefaultIfEmpty, by its address when the description is empty. Load rebuilds Devices from the
 * node's devices, wrapping each in a device row with a key built from network, node and device
 * address, a search alias formatted by the workstation's label settings, the device type
 * description run through Translate, and the screen id of its first icon.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Matrix.Common;
namespace Matrix.Workstation.ViewModels
{
    internal sealed class SystemExplorerNodeViewModel : SystemExplorerObjectViewModel
    {
        public SystemExplorerNodeViewModel(INode node, DeviceContextMenuViewModelFactory deviceContextMenuViewModelFactory, WorkstationData workstationData)
            : base(node.Description.DefaultIfEmpty(node.Address))
        {
            this.Node = node;
            this.DeviceContextMenuViewModelFactory = deviceContextMenuViewModelFactory;
            this.WorkstationData = workstationData;
        }

        public ObservableCollection<SystemExplorerDeviceViewModel> Devices { get; } = new ObservableCollection<SystemExplorerDeviceViewModel>();

        public string NodeType => this.Node.NodeType.Name;

        private INode Node { get; }

        private DeviceContextMenuViewModelFactory DeviceContextMenuViewModelFactory { get; }

        private WorkstationData WorkstationData { get; }

        protected override void Load()
        {
            // Clearing first makes each Load replace the rows rather than append, unlike the
            // client entry, which loads only once.
            this.Devices.Clear();
            foreach (var device in this.Node.Devices)
            {
                var icon = device.Icons.FirstOrDefault();
                // Only the first screen of the first icon is used; a device with no icon or no
                // screen gets ScreenId 0.
                var iconId = icon?.Screens.FirstOrDefault()?.Screen.Id ?? 0;

                this.Devices.Add(new SystemExplorerDeviceViewModel(Device.GetKey(device.Node.Network.Address, device.Node.Address, device.Address), this.DeviceContextMenuViewModelFactory, device)
                {
                    Alias = SystemExplorerPaneViewModel.GetDeviceSearchAlias(device, this.WorkstationData.DeviceLabelFormat),
                    Description = device.Description,
                    DeviceType = device.DeviceType.Description.Translate(device.DeviceType.NumDescription),
                    ScreenId = iconId
                });
            }
        }
    }
}
