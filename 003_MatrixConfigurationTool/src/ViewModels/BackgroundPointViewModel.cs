/*
 * Edits how one extracted background point maps to a device: its position and size, and which
 * network, node and device type it belongs to. The constructor first collects the keys of every
 * device that already has an icon, so `HasPlacement` can be answered by a set lookup. It then
 * builds the network, type and node selections in that order, because filling the node list reads
 * the selected network. Changing the network rebuilds the node list, and changing the node looks
 * the device up again to resync the type and recompute `HasPlacement`. `HasPlacement` in turn
 * flips `Import`.
 */
using Matrix.Common;
using Matrix.Common.Db;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;

namespace Matrix.ConfigurationTool.ViewModels
{
    internal sealed class BackgroundPointViewModel : BindableBase
    {

        /// <summary>
        /// `_import` marks whether this point should be imported. `_hasPlacement` marks whether the
        /// selected device already has an icon.
        /// </summary>
        private bool _import, _hasPlacement;


        public BackgroundPointViewModel(SystemDatabase database, BackgroundPoint model, Matrix.Common.DbDevice device)
        {
            this.Database = database;
            this.Model = model;
            // Keys come from `GetDeviceKey` for every existing device icon, so `IsDevicePlaced`
            // only has to compare keys built the same way.
            this.Database.GetDeviceIcons().ForEach(di => this.PlacedDeviceKeys.Add(this.Database.GetDeviceKey(di.NetworkNum, di.NodeAddress, di.PointAddress)));
            this.HasPlacement = this.IsDevicePlaced(device.NetworkNum, device.NodeAddress, device.Address);
            // Set explicitly because the `HasPlacement` setter only touches `Import` when the
            // value changes. For an unplaced device `HasPlacement` stays at its default `false`,
            // and without this line `Import` would stay `false` too.
            this.Import = !this.HasPlacement;
            this.Height = model.ExtractedObject.Height;
            // Width is taken from the extracted width.
            this.Width = model.ExtractedObject.Width;
            this.Top = model.ExtractedObject.Y;
            this.Left = model.ExtractedObject.X;
            this.NodeAddress = device.NodeAddress;
            this.DeviceAddress = device.Address;

            // Networks are sorted by name. The initial selection is the one whose number matches
            // the device, or null if none does.
            var values = this.Database.GetNetworks().Select(n => new SelectionNetworkViewModel(n)).OrderBy(n => n.Name).ToList();
            this.Network = new SingleSelectionViewModel<SelectionNetworkViewModel>(values.FirstOrDefault(n => n.Value == device.NetworkNum), values, this.OnNetworkChanged);

            var types = this.Database.GetDeviceTypes().Select(dt => new DeviceTypeViewModel(dt)).ToList();
            // Must be assigned before `Node` is filled, because `OnNodeChanged` reads `Type`.
            this.Type = new SingleSelectionViewModel<DeviceTypeViewModel>(types.FirstOrDefault(dt => dt.Value == device.DeviceType), types);

            // Created empty, with `OnNodeChanged` as its change callback. `CreateNode` then fills
            // it using the network selected just above.
            this.Node = new SingleSelectionViewModel<SelectionNodeViewModel>(null, new List<SelectionNodeViewModel>(), this.OnNodeChanged);
            this.CreateNode(device.NodeAddress);
        }


        /// <summary>
        /// Ordinal comparison, so keys match only when they are character-for-character identical.
        /// </summary>
        private HashSet<string> PlacedDeviceKeys { get; } = new HashSet<string>(StringComparer.Ordinal);

        /// <summary>
        /// The node address of the device passed to the constructor. It is kept so that switching
        /// networks tries to reselect a node with the same address.
        /// </summary>
        private string NodeAddress { get; }

        private SystemDatabase Database { get; }

        public double Height { get; }

        public double Width { get; }

        public double Top { get; }

        public double Left { get; }

        public string DeviceAddress { get; }

        public BackgroundPoint Model { get; }


        public int IconKey { get; set; }


        public SingleSelectionViewModel<DeviceTypeViewModel> Type { get; }

        public SingleSelectionViewModel<SelectionNodeViewModel> Node { get; }

        public SingleSelectionViewModel<SelectionNetworkViewModel> Network { get; }

        public bool Import
        {
            get { return _import; }
            set { this.SetProperty(ref _import, value); }
        }

        public bool HasPlacement
        {
            get { return _hasPlacement; }
            set
            {
                // `Import` follows only real changes, so a manual `Import` choice survives until
                // placement actually changes.
                if (this.SetProperty(ref _hasPlacement, value))
                {
                    this.Import = !value;
                }
            }
        }


        /// <summary>
        /// Builds the key for the given network, node and address and checks it against the keys
        /// collected in the constructor.
        /// </summary>
        private bool IsDevicePlaced(int network, string node, string address)
        {
            return this.PlacedDeviceKeys.Contains(this.Database.GetDeviceKey(network, node, address));
        }


        /// <summary>
        /// Lists the nodes of the selected network that hold a device at this point's
        /// `DeviceAddress`, sorted by name. It preselects the node whose address equals `address`,
        /// or nothing if no node matches.
        /// </summary>
        private void CreateNode(string address)
        {
            var nodes = this.Database.GetNodes(this.Network.Value.Value).Where(n => this.Database.HasDevice(this.Network.Value.Value, n.Address, this.DeviceAddress)).Select(n => new SelectionNodeViewModel(n)).OrderBy(n => n.Name).ToList();
            var value = nodes.FirstOrDefault(n => n.Address == address);
            this.Node.SetValues(nodes, value);
        }


        /// <summary>
        /// Reselects the node by the constructor's original node address, not by the previous
        /// selection. It then reruns the node logic so the type and placement match the new
        /// network.
        /// </summary>
        private void OnNetworkChanged()
        {
            this.CreateNode(this.NodeAddress);
            this.OnNodeChanged();
        }


        private void OnNodeChanged()
        {
            // A null node passes a null node address to the lookup.
            var device = this.Database.GetDevice(this.Network.Value.Value, this.Node.Value?.Address, this.DeviceAddress);
            // `NetworkNum > 0` is treated as "a device was found". Only then are the type
            // selection and the placement flag taken from that device.
            if (device.NetworkNum > 0 && this.Type != null)
            {
                this.Type.Value = this.Type.Values.FirstOrDefault(t => t.Value == device.DeviceType);
                this.HasPlacement = this.IsDevicePlaced(device.NetworkNum, device.NodeAddress, device.Address);
            }
            else
            {
                // With no matching device the point counts as unplaced, which through the setter
                // also turns `Import` on.
                this.HasPlacement = false;
            }


        }
       

    }


}
