/*
 * Holds one row of the weekly smoke-control test setup as a cascade of choices: network, then
 * node, then device, then timeout. Each selection setter refills the next list from the data store
 * and selects that list's first entry, so setting the network carries through to the timeout. A
 * list that ends up empty gets a placeholder entry, so the selections are not left null. The
 * chosen timeout is copied into the selected device object, so the two stay in step.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Matrix.Common;
using Prism.Mvvm;
using Matrix.Common.Db;

namespace Matrix.ConfigurationTool.ViewModels
{
    internal class SCSTestStartPointViewModel : BindableBase
    {
        private SCSTestNetworkViewModel _network;
        private SCSTestNodeViewModel _node;
        private SCSTestDeviceViewModel _device;
        private int _timeout;
        private const int DefultTimeout = 4;
        private IDataStore DataStore { get; }

        public ObservableCollection<SCSTestNetworkViewModel> Networks { get; } = new ObservableCollection<SCSTestNetworkViewModel>();
        public ObservableCollection<SCSTestNodeViewModel> Nods { get; } = new ObservableCollection<SCSTestNodeViewModel>();
        public ObservableCollection<SCSTestDeviceViewModel> Devices { get; } = new ObservableCollection<SCSTestDeviceViewModel>();
        /// <summary>
        /// Allowed timeout choices. A device timeout outside this set falls back to DefultTimeout.
        /// </summary>
        public ObservableCollection<int> Timeouts { get; } = new ObservableCollection<int> { 1, 2, 3, 4 };



        public SCSTestStartPointViewModel(ObservableCollection<SCSTestNetworkViewModel> network, IDataStore dataStore)
        {
            DataStore = dataStore;
            // Replaces the initializer's collection with the one passed in, so all rows share the
            // caller's list, and an empty list gets its placeholder added to that shared list.
            Networks = network;
            if (!Networks.Any())
                Networks.Add(new SCSTestNetworkViewModel());
            // Setting the network here drives the whole cascade, so a new row starts with its
            // first node, first device and a timeout already chosen.
            SelectedNetwork = Networks.First();
        }

        public SCSTestNetworkViewModel SelectedNetwork
        {
            get
            {
                return _network;
            }
            set
            {
                if (SetProperty(ref _network, value))
                {
                    Nods.Clear();
                    if (_network != null)
                    {
                        Nods.AddRange(DataStore.MatrixDb.GetNodeList(_network.NetworkNum).Where(n => n.NodeType.In(NodeType.SmokeControlNodeTypes)).Select(n => new SCSTestNodeViewModel(n)).ToObservableCollection());
                    }
                }
                // Runs even when the same network is set again, so re-selecting a network resets
                // the node to the first entry.
                if (!Nods.Any())
                    Nods.Add(new SCSTestNodeViewModel());
                SelectedNode = Nods.First();
            }
        }

        public SCSTestNodeViewModel SelectedNode
        {
            get
            {
                return _node;
            }
            set
            {
                if (SetProperty(ref _node, value) && _node != null)
                {
                    Devices.Clear();
                    // Keeps only devices on the selected network and node whose address passes
                    // Nfn.IsZone, IsLogicZone or IsModule, ordered by address. SelectedNetwork
                    // must already be set, which the constructor and Load ensure.
                    Devices.AddRange((from n in DataStore.MatrixDb.GetDeviceList()
                                      where n.NetworkNum == SelectedNetwork.NetworkNum && n.NodeAddress == SelectedNode.Address && (Nfn.IsZone(n.Address) || Nfn.IsLogicZone(n.Address) || Nfn.IsModule(n.Address))
                                      orderby n.Address
                                      select new SCSTestDeviceViewModel(n)).ToObservableCollection());
                }
                // When the node is unchanged the device list is kept, but the device still resets
                // to the first entry.
                if (!Devices.Any())
                    Devices.Add(new SCSTestDeviceViewModel());
                SelectedDevice = Devices.First();
                
            }
        }

        public SCSTestDeviceViewModel SelectedDevice
        {
            get
            {
                return _device;
            }
            set
            {
                if (SetProperty(ref _device, value))
                {
                    // Example: a stored timeout of 2 is kept, while 0 on a placeholder or 6 both
                    // give 4.
                    if (_device != null && Timeouts.Contains(_device.Timeout))
                    {
                        SelectedTimeout = _device.Timeout;
                    }
                    else
                        SelectedTimeout = DefultTimeout;
                }
            }
        }

        public int SelectedTimeout
        {
            get
            {
                return _timeout;
            }
            set
            {
                // Writes back into the device object, so the device's Timeout follows whatever the
                // user picks.
                if (SetProperty(ref _timeout, value) && SelectedDevice != null)
                    SelectedDevice.Timeout = _timeout;
            }
        }
    }
}
