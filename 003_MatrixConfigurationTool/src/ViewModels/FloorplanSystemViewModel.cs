/*
 * Builds a tree of networks, nodes and devices from DataStore.MatrixDb and keeps a filtered view
 * of that tree for display. Load clears the state and reads every network: CreateNetwork reads
 * each network's nodes and CreateNode reads each node's devices. It sorts them, then runs Search.
 * Search decides which devices pass the placed filter and the search text, then rebuilds the
 * visible collections on the UI thread when it is idle. Filter changes and renames reach Search
 * through ActionThrottle. The Update, Add and Delete methods apply single database changes to the
 * tree. Edit and navigate requests are handed to the configuration tool window's commands.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Infragistics.Collections;
using Matrix.Common;
using Prism.Mvvm;

namespace Matrix.ConfigurationTool.ViewModels
{
    internal sealed class FloorplanSystemViewModel : BindableBase
    {
        public ObservableCollection<FloorplanNetworkViewModel> Networks { get; } = new ObservableCollection<FloorplanNetworkViewModel>();
        /// <summary>
        /// Rebuilt only inside Search, so it can lag behind Networks until a pending throttled
        /// Search runs.
        /// </summary>
        public ObservableCollectionExtended<FloorplanNetworkViewModel> VisibleNetworks { get; } = new ObservableCollectionExtended<FloorplanNetworkViewModel>();

        public FloorplanSystemViewModel(IDataStore dataStore, ConfigurationToolWindowViewModel configurationTool, IDialogService dialogService)
        {
            DataStore = dataStore;
            ConfigurationTool = configurationTool;
            DialogService = dialogService;

            // Sets the backing field directly so that loading the stored size does not call back
            // into ConfigurationTool.SetDragDropSize.
            _dragDropSize = DataStore.ConfigurationData.DragDropSize;
        }

        private IDataStore DataStore { get; }
        private IDialogService DialogService { get; }
        private ConfigurationToolWindowViewModel ConfigurationTool { get; }
        /// <summary>
        /// Repeated filter changes are queued on this throttle rather than each running Search at
        /// once.
        /// </summary>
        private ActionThrottle SearchThrottle { get; } = new ActionThrottle(500);


        /// <summary>
        /// Recomputed on every enumeration by flattening networks into nodes and then nodes into
        /// devices.
        /// </summary>
        public IEnumerable<FloorplanDeviceViewModel> Devices => Networks.SelectMany(x => x.Nodes).SelectMany(x => x.Devices);
        /// <summary>
        /// True when placed devices are hidden or the search text has any non-whitespace character.
        /// </summary>
        public bool IsFiltered => IsPlacedVisible == false || string.IsNullOrWhiteSpace(SearchTerm) == false;

        private double _dragDropSize;
        public double DragDropSize
        {
            get => _dragDropSize;
            set
            {
                // SetProperty returns false for an equal value, so the tool window is told only
                // about real changes.
                if (SetProperty(ref _dragDropSize, value))
                {
                    ConfigurationTool.SetDragDropSize(value);
                }
            }
        }

        /// <summary>
        /// Starts as true, so placed devices are shown until the user hides them.
        /// </summary>
        private bool _isPlacedVisible = true;
        public bool IsPlacedVisible
        {
            get => _isPlacedVisible;
            set
            {
                if (SetProperty(ref _isPlacedVisible, value))
                {
                    ThrottleSearch();
                }
            }
        }

        private string _searchTerm;
        public string SearchTerm
        {
            get => _searchTerm;
            set
            {
                if (SetProperty(ref _searchTerm, value))
                {
                    ThrottleSearch();
                }
            }
        }

        public void Load()
        {
            // Clearing first lets Load run again without duplicates. If the search text was not
            // empty, resetting it also queues a throttled Search on top of the direct call at the
            // end.
            Unload();

            // The network list is disposed at the end of the block, and AddRange consumes the
            // query inside it. Networks are ordered by FloorplanNetworkViewModel.Comparer.
            using (var networkMatrixDblist = DataStore.MatrixDb.GetNetworkList())
            {
                Networks.AddRange(
                    networkMatrixDblist
                        .Select(CreateNetwork)
                        .OrderBy(n => n, FloorplanNetworkViewModel.Comparer));
            }

            Search();
        }

        public void Unload()
        {
            Networks.Clear();
            VisibleNetworks.Clear();
            SearchTerm = string.Empty;
        }

        public void EditDevice(FloorplanDeviceViewModel device) => ConfigurationTool.EditDeviceCommand.Execute(device);
        public void NavigateDevice(FloorplanDeviceViewModel device) => ConfigurationTool.ShowDeviceCommand.Execute(device);

        public string SerializeDevice(FloorplanDeviceViewModel device) => ConfigurationTool.SerializeDevice(device);
        public FloorplanNetworkViewModel GetNetwork(int network) => Networks.FirstOrDefault(n => n.Id == network);
        /// <summary>
        /// Returns null when either the network or the node is missing. Node addresses are matched
        /// by exact string equality.
        /// </summary>
        public FloorplanNodeViewModel GetNode(int network, string node)
        {
            var floorplanNetworkViewModel = GetNetwork(network);
            if (floorplanNetworkViewModel == null)
            {
                return null;
            }

            return floorplanNetworkViewModel.Nodes.FirstOrDefault(n => n.Address == node);
        }

        public FloorplanDeviceViewModel GetDevice(int network, string node, string address)
        {
            var floorplanNodeViewModel = GetNode(network, node);
            if (floorplanNodeViewModel == null)
            {
                return null;
            }

            return floorplanNodeViewModel.Devices.FirstOrDefault(d => d.Address == address);
        }

        /// <summary>
        /// Recomputes one device's flag with the current filter but does not rebuild any visible
        /// collection.
        /// </summary>
        public void UpdateDeviceIsVisible(FloorplanDeviceViewModel device) => device.IsVisible = IsDeviceVisible(device, IsPlacedVisible, SearchTerm.ToSearchTerms());
        public FloorplanNetworkViewModel UpdateNetwork(DbNetwork dbNetwork, bool isDeleted)
        {
            // There are three cases: delete an existing network, create a missing one, or rename
            // one already present. The delete path calls Remove on the lookup result, so the
            // network must already be in Networks.
            var network = GetNetwork(dbNetwork.NetworkNum);

            if (isDeleted)
            {
                network.Remove();
            }
            else if (network == null)
            {
                // The new network is built with all of its nodes and devices read from the
                // database, then inserted through its own Insert.
                network = CreateNetwork(dbNetwork);
                network.Insert();
            }
            else
            {
                network.Name = dbNetwork.Description;
                // After a rename the filter is applied again through the throttle rather than at
                // once.
                ThrottleSearch();
            }

            return network;
        }

        public FloorplanNodeViewModel UpdateNode(DbNode dbNode)
        {
            // Creates the node with its devices when it is not yet in the tree. Otherwise it only
            // copies the description and queues a throttled Search.
            var node = GetNode(dbNode.NetworkNum, dbNode.Address);

            if (node == null)
            {
                var network = GetNetwork(dbNode.NetworkNum);
                node = CreateNode(dbNode, network);
                node.Insert();
            }
            else
            {
                node.Description = dbNode.Description;
                ThrottleSearch();
            }

            return node;
        }

        public FloorplanDeviceViewModel AddDevice(int networkId, string nodeAddress, string address)
        {
            // Reads the full device record by key into the new DbDevice. CreateDevice then sets
            // its visibility from the current filter before it is inserted under its node.
            var dbDevice = new DbDevice();
            DataStore.MatrixDb.GetDevice(ref dbDevice, networkId, nodeAddress, address);
            var node = GetNode(networkId, nodeAddress);

            var device = CreateDevice(dbDevice, node);
            device.Insert();

            return device;
        }

        public FloorplanDeviceViewModel UpdateDevice(DbDevice e)
        {
            var device = GetDevice(e.NetworkNum, e.NodeAddress, e.Address);

            // An existing device only takes the new description and device type, and its
            // visibility is not recomputed here.
            if (device != null)
            {
                device.Description = e.Description;
                device.DeviceType = e.DeviceType;
            }
            else
            {
                device = AddDevice(e.NetworkNum, e.NodeAddress, e.Address);
            }

            return device;
        }

        public void DeleteDevice(FloorplanDeviceViewModel device)
        {
            // Nothing is deleted unless the user answers yes.
            var message = "Are you sure you want to delete the selected object(s)?  Deleting a point will delete point related data such as macro options.".Translate(6390);
            if (DialogService.YesNo(message, string.Empty, false))
            {
                var dbDevice = new DbDevice();
                DataStore.MatrixDb.GetDevice(ref dbDevice, device.Node.Network.Id, device.Node.Address, device.Address);

                // For each icon linked to this device, counts all device links of that icon. Only
                // when this device is its only link (Count == 1) is the icon record deleted, and
                // every screen-tree icon with that key has its Screen cleared. Icons shared with
                // other devices are kept.
                using (var deviceIconMatrixDBList = DataStore.MatrixDb.GetDeviceIconListByDevice(dbDevice.NetworkNum, dbDevice.NodeAddress, dbDevice.Address))
                {
                    foreach (var deviceIcon in deviceIconMatrixDBList)
                    {
                        using (var deviceIconMatrixDbList2 = DataStore.MatrixDb.GetDeviceIconListByIcon(deviceIcon.IconKey))
                        {
                            if (deviceIconMatrixDbList2.Count == 1)
                            {
                                var dbIcon = new DbIcon();
                                DataStore.MatrixDb.GetIcon(ref dbIcon, deviceIcon.IconKey);
                                DataStore.MatrixDb.DeleteIcon(ref dbIcon);

                                ConfigurationTool.ScreenTree.Icons.Where(i => i.Id == dbIcon.IconKey)
                                    .ToList()
                                    .ForEach(i => i.Screen = null);
                            }
                        }
                    }
                }

                // The device record is deleted after its icons are handled, then removed from the
                // tree.
                DataStore.MatrixDb.DeleteDevice(ref dbDevice);
                device.Remove();
            }
        }

        private FloorplanNetworkViewModel CreateNetwork(DbNetwork dbNetwork)
        {
            var network = new FloorplanNetworkViewModel(dbNetwork, this);

            using (var nodes = DataStore.MatrixDb.GetNodeList(dbNetwork.NetworkNum))
            {
                // Nodes at MatrixDb.SmokeControlNodeAddress are left out of the tree. The
                // remaining nodes are sorted by Name.
                network.Nodes.AddRange(
                    nodes.Where(x => x.Address != MatrixDb.SmokeControlNodeAddress)
                        .Select(dbNode => CreateNode(dbNode, network))
                        .OrderBy(n => n.Name));
            }

            return network;
        }

        private FloorplanNodeViewModel CreateNode(DbNode dbNode, FloorplanNetworkViewModel network)
        {
            var node = new FloorplanNodeViewModel(dbNode, network, this);

            using (var devices = DataStore.MatrixDb.GetDeviceListByLocation(dbNode.NetworkNum, dbNode.Address))
            {
                node.Devices.AddRange(
                    devices.Select(dbDevice => CreateDevice(dbDevice, node))
                        .OrderBy(d => d.Name));
            }

            return node;
        }

        /// <summary>
        /// A device passes when placed devices are shown or it is not placed, and every search term
        /// is a substring of at least one of its SearchTerms. For example, terms "pump" and "2"
        /// match SearchTerms "pump room" and "level 2". When IsPlacedVisible is false, a placed
        /// device is hidden whatever the terms. Contains is case-sensitive.
        /// </summary>
        private static bool IsDeviceVisible(FloorplanDeviceViewModel device, bool isPlacedVisible, IReadOnlyCollection<string> searchTerms)
        {
            return (isPlacedVisible || device.IsPlaced == false)
                && (searchTerms.Count == 0
                    || searchTerms.All(x => device.SearchTerms.Any(s => s.Contains(x))));
        }

        private FloorplanDeviceViewModel CreateDevice(DbDevice dbDevice, FloorplanNodeViewModel node)
        {
            var device = new FloorplanDeviceViewModel(node, dbDevice, this, null);
            device.IsVisible = IsDeviceVisible(device, IsPlacedVisible, SearchTerm.ToSearchTerms());
            return device;
        }

        private void Search()
        {
            var searchTerms = SearchTerm.ToSearchTerms();
            // The visible set is computed on the calling thread. The HashSet keeps the per-device
            // lookup below cheap.
            var visibleDevices = new HashSet<FloorplanDeviceViewModel>(Devices.Where(device => IsDeviceVisible(device, IsPlacedVisible, searchTerms)));

            System.Windows.Application.Current.InvokeUiIdle(() =>
            {
                VisibleNetworks.Clear();

                // Rebuilds from the bottom up: device flags first, then each node's
                // VisibleDevices, then each network's VisibleNodes, then VisibleNetworks. Each
                // level is read only after the level below it has been updated.
                Devices.ForEach(d => { d.IsVisible = visibleDevices.Contains(d); });

                foreach (var node in Networks.SelectMany(n => n.Nodes))
                {
                    node.VisibleDevices.ReInitialize(node.Devices.Where(d => d.IsVisible));
                }

                foreach (var network in Networks)
                {
                    network.VisibleNodes.ReInitialize(network.Nodes.Where(n => n.IsVisible));
                }

                VisibleNetworks.ReInitialize(Networks.Where(n => n.IsVisible));
            });
        }

        /// <summary>
        /// Hands Search to the throttle instead of running it directly.
        /// </summary>
        private void ThrottleSearch() => SearchThrottle.AddAction(Search);
    }
}
