using System.Collections.Generic;
using System.Linq;
using Matrix.Common;
using Matrix.Common.Db;
using Prism.Mvvm;

namespace Matrix.ConfigurationTool.ViewModels
{
    /// <summary>
    /// Edits a device: where it is (network, node, point address), its description and type and,
    /// unless the mode is Device, its icon. A null device adds a new one; CopyIcon gives the
    /// device a new icon instead of editing its own.
    /// </summary>
    internal sealed class DeviceIconViewModel : BindableBase
    {
        public DeviceIconViewModel(DbDevice? device, DeviceEditMode editMode, IMatrixDB matrixDb, IMstStatDB mstStatDb, SystemFileLocator fileLocator, IDialogService dialogService)
        {
            Device = device;
            EditMode = editMode;
            MatrixDb = matrixDb;
            Database = new SystemDatabase(matrixDb, mstStatDb);
            IconDatabase = new IconDatabase(matrixDb);
            PromptDialog = dialogService;

            var networks = Database.GetNetworks().Select(n => new SelectionNetworkViewModel(n)).OrderBy(n => n.Name).ToList();
            // The device's own network when it is listed, otherwise the first by name; a new
            // device always gets the first.
            Network = new SingleSelectionViewModel<SelectionNetworkViewModel>(networks.FirstOrDefault(n => n.Value == device?.NetworkNum) ?? networks.FirstOrDefault(), networks, OnNetworkChanged);
            // Node has to exist before OnNetworkChanged runs, since that call fills it from the
            // selected network.
            Node = new SingleSelectionViewModel<SelectionNodeViewModel>(null, new List<SelectionNodeViewModel>());
            OnNetworkChanged();
            // Keeps the first node chosen by OnNetworkChanged when the device's node is not in the
            // list, or there is no device.
            Node.Value = Node.Values.FirstOrDefault(n => n.Address == device?.NodeAddress) ?? Node.Value;

            Address = new RequiredTextViewModel(device?.Address);
            Description = new TextViewModel(device?.Description);
            var types = Database.GetDeviceTypes().Select(dt => new DeviceTypeViewModel(dt)).ToList();
            Type = new SingleSelectionViewModel<DeviceTypeViewModel>(types.FirstOrDefault(t => t.Value == device?.DeviceType), types);

            // A key of 0 means no icon; a new device has none to read.
            var iconKey = device.HasValue ? Database.GetDeviceIcons(device.Value.NetworkNum, device.Value.NodeAddress, device.Value.Address).FirstOrDefault().IconKey : 0;
            // In CopyIcon the device's icon file is still shown, but with IconId 0 Save writes it
            // as a new icon rather than changing the existing one.
            IconId = editMode == DeviceEditMode.CopyIcon ? 0 : iconKey;
            var devices = fileLocator.GetDestination(dir => dir.DeviceIcons);
            // Uses iconKey, not IconId, so CopyIcon still starts from the device's current file.
            var iconPath = iconKey != 0 ? IconDatabase.GetIcon(iconKey).IconPath : null;
            Icon = new FileViewModel(devices.GetIconFilePath(iconPath), devices, dialogService.FileDialog);
        }

        private DbDevice? Device { get; }

        private DeviceEditMode EditMode { get; }

        private IMatrixDB MatrixDb { get; }

        private SystemDatabase Database { get; }

        private IconDatabase IconDatabase { get; }

        private IPromptDialog PromptDialog { get; }

        /// <summary>
        /// The device's icon, 0 until a new one is written.
        /// </summary>
        public int IconId { get; private set; }

        public bool IsIconEditable => EditMode != DeviceEditMode.Device;

        public SingleSelectionViewModel<SelectionNetworkViewModel> Network { get; }

        public SingleSelectionViewModel<SelectionNodeViewModel> Node { get; }

        public RequiredTextViewModel Address { get; }

        public TextViewModel Description { get; }

        public SingleSelectionViewModel<DeviceTypeViewModel> Type { get; }

        public FileViewModel Icon { get; }

        /// <summary>
        /// Adds or moves and writes the device, then, unless the mode is Device, writes its icon
        /// and links it to the device.
        /// </summary>
        public bool Save()
        {
            if (!Validate())
            {
                return false;
            }

            var network = Network.Value.Value;
            var node = Node.Value.Address;
            var address = Address.Value.Trim();
            // Device.HasValue below tests the original, not this copy, to tell adding from
            // editing.
            var device = Device ?? new DbDevice();
            if (!Device.HasValue)
            {
                // A type of 0 is stored when no type is selected.
                MatrixDb.NewDevice(ref device, network, node, address, Description.Value, Type.Value?.Value ?? 0, 0, string.Empty);
            }
            else
            {
                // A change of network, node or address moves the device before its description and
                // type are written.
                if (device.NetworkNum != network || device.NodeAddress != node || device.Address != address)
                {
                    MatrixDb.MoveDeviceNode(ref device, network, node, address);
                }

                device.Description = Description.Value;
                device.DeviceType = Type.Value?.Value ?? 0;
                MatrixDb.WriteDevice(ref device);
            }

            if (IsIconEditable)
            {
                // The key that Write returns is kept, so a later Save passes it back instead of 0.
                IconId = IconDatabase.Write(IconId, Icon.FileName, Description.Value);
                // Linked by the new place, so the link follows a moved device.
                IconDatabase.UpdateDeviceIcon(IconId, network, node, address);
            }

            return true;
        }

        private bool Validate()
        {
            if (Network.Value == null || Node.Value == null || !Address.IsValid)
            {
                PromptDialog.OpenMessage("Please select items for all fields.".Translate());
                return false;
            }

            var address = Address.Value.Trim();
            // For a new device every comparison is true, so any stored device at that place is a
            // clash. An edited device left in place is not checked against itself.
            var isOtherDevice = Device?.NetworkNum != Network.Value.Value || Device?.NodeAddress != Node.Value.Address || Device?.Address != address;
            if (isOtherDevice && Database.HasDevice(Network.Value.Value, Node.Value.Address, address))
            {
                PromptDialog.OpenMessage("This point address is already in use.".Translate());
                return false;
            }

            // An icon file is required only when the icon can be edited.
            if (IsIconEditable && string.IsNullOrEmpty(Icon.FileName))
            {
                PromptDialog.OpenMessage("Please select an icon.".Translate(8442));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Lists the nodes of the chosen network and picks the first, since no node of the old
        /// network belongs to it.
        /// </summary>
        private void OnNetworkChanged()
        {
            var nodes = Network.Value == null
                ? new List<SelectionNodeViewModel>()
                : Database.GetNodes(Network.Value.Value).Select(n => new SelectionNodeViewModel(n)).OrderBy(n => n.Name).ToList();
            Node.SetValues(nodes, nodes.FirstOrDefault());
        }
    }
}
