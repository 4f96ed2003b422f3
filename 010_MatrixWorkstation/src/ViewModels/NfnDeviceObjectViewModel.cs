using System.Linq;
using Matrix.Common;

namespace Matrix.Workstation.ViewModels
{
    /// <summary>
    /// Represents a virtual device in the NFN tree panel.
    /// </summary>
    internal sealed class NfnDeviceObjectViewModel : NfnDataObjectViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NfnDeviceObjectViewModel"/> class.
        /// </summary>
        public NfnDeviceObjectViewModel(IDevice device, string address, NfnTreeItem model, NfnObjectBaseViewModel parent, NfnExplorerPaneViewModel service)
            : base(parent, model, service)
        {
            Address = address;
            UpdateDevice(device);
        }

        private IDevice Device { get;set; }

        /// <summary>
        /// Risk: this may cause the Address to be out
        /// of sync with the Device. This is okay only when
        /// we use the Address to resolve the device.
        /// </summary>
        public string Address { get; }

        /// <summary>
        /// Gets the device key.
        /// </summary>
        public string DeviceKey
        {
            get
            {
                // With no resolved device, the key is built from the network, the parent node's
                // address and the stored Address, so it stays usable before UpdateDevice supplies
                // a device.
                return (Device?.Key ?? Workstation.Device.GetKey(Data.NfnObject.Network, NfnNodeObjectViewModel.GetNodeAddress(Data.NfnObject.Node), Address));
            }
        }

        /// <summary>
        /// Gets the device address for the specified device.
        /// </summary>
        /// <param name="treeItem">The tree item.</param>
        /// <param name="parent">The parent view model.</param>
        /// <returns>The address or null if not a device item.</returns>
        public static string GetDeviceAddress(NfnTreeItem treeItem, NfnDataObjectViewModel parent)
        {
            // Only items with a positive DsNum, a non-zero network and a positive node count as
            // device items; all others give null.
            if (treeItem != null && treeItem.NfnObject.DsNum > 0 && treeItem.NfnObject.Network != 0 && treeItem.NfnObject.Node > 0)
            {
                // Walks up the Parent chain and uses the first non-zero NodeType, or 0 when none
                // has one.
                int type = NfnProperties.GetMatrixNodeType(parent.Flatten<NfnObjectBaseViewModel>(item => item.Parent).Cast<NfnDataObjectViewModel>().Select(item => item.Data.NfnObject.NodeType).FirstOrDefault(nt => nt != 0));
                string address = NfnProperties.GetMatrixPointAddress(treeItem.NfnObject.DsNum, type);
                // An empty address maps to null, so callers test one case only.
                return address.Length > 0 ? address : null;
            }

            return null;
        }

        public void UpdateDevice(IDevice device)
        {
            Device = device;
            // A null device or a blank description leaves Name as the plain tree text.
            Name = string.IsNullOrWhiteSpace(Device?.Description)
                ? Data.Text
                : $"{Data.Text} - {device.Description}";
        }
    }
}
