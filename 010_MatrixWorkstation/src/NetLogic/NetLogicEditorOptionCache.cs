/*
 * Builds the option lists that the net logic editor offers, each topped by an any entry: normal
 * and offnormal statuses and device types from the status database, and a network, node and device
 * tree from the data cache. The getters then read these dictionaries without calling the database
 * again, except GetActions, which asks a command service for the chosen device on every call. Load
 * must run before any getter or Clear, because the dictionaries stay null until then. Clear
 * empties them but leaves them in place, and a later Load replaces them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.Contracts;
using System.Linq;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Workstation.Commands;
using Prism.Events;

namespace Matrix.Workstation.NetLogic
{
    internal sealed class NetLogicEditorOptionCache
    {
        public NetLogicEditorOptionCache(IMatrixDataCache matrixDataCache, NetLogicCommandServiceFactory commandServiceFactory, IMstStatDB mstStatDb)
        {
            MatrixDataCache = matrixDataCache;
            CommandServiceFactory = commandServiceFactory;
            MstStatDb = mstStatDb;
        }

        public IMatrixDataCache MatrixDataCache { get; }

        private IMstStatDB MstStatDb { get; }

        private NetLogicCommandServiceFactory CommandServiceFactory { get; }

        private Dictionary<int, NetLogicNetworkViewModel> Networks { get; set; }

        private Dictionary<int, NetLogicDeviceTypeViewModel> DeviceTypes { get; set; }

        private Dictionary<int, NetLogicStatusViewModel> NormalStatuses { get; set; }

        private Dictionary<int, NetLogicStatusViewModel> OffnormalStatuses { get; set; }

        public IEnumerable<NetLogicNetworkViewModel> GetNetworks()
        {
            return Networks.Values;
        }

        public NetLogicNetworkViewModel GetNetwork(int id)
        {
            return Networks.GetValueOrDefault(id);
        }

        public IEnumerable<NetLogicDeviceTypeViewModel> GetDeviceTypes()
        {
            var sorted = DeviceTypes.Values.ToList();
            // Puts the -1 any entry first and sorts the rest by current-culture name, so types
            // Relay, -1 and Door come out as -1, Door, Relay.
            sorted.Sort((x, y) =>
            {
                if (x.Id == -1)
                {
                    return -1;
                }

                return y.Id == -1 ? 1 : string.Compare(x.Name, y.Name, StringComparison.CurrentCulture);
            });

            return sorted;
        }

        public NetLogicDeviceTypeViewModel GetDeviceType(int id)
        {
            return DeviceTypes.GetValueOrDefault(id);
        }

        public IEnumerable<NetLogicStatusViewModel> GetNormalStatuses()
        {
            // Hides the -2 not applicable entry from the list, while GetNormalStatus can still
            // resolve it by id.
            return NormalStatuses.Values.Where(s => !s.IsNotApplicable);
        }

        public NetLogicStatusViewModel GetNormalStatus(int id)
        {
            return NormalStatuses.GetValueOrDefault(id);
        }

        public IEnumerable<NetLogicStatusViewModel> GetOffnormalStatuses()
        {
            // Keeps the -1 any entry but hides -2, as for normal statuses.
            return OffnormalStatuses.Values.Where(s => !s.IsNotApplicable);
        }

        public NetLogicStatusViewModel GetOffnormalStatus(int id)
        {
            return OffnormalStatuses.GetValueOrDefault(id);
        }

        public IEnumerable<NetLogicActionViewModel> GetActions(string deviceKey)
        {
            Contract.Requires(deviceKey != null);

            var commands = new List<NetLogicActionViewModel>();
            var device = MatrixDataCache.GetDevice(deviceKey);

            // An unknown device, or one whose node type id is zero or below, gets no commands, so
            // the result is an empty sequence.
            if (device != null && device.Node.NodeType.Id > 0)
            {
                foreach (var command in CommandServiceFactory.Create(device).GetCommands())
                {
                    commands.Add(new NetLogicActionViewModel(command.Action, command.Name));
                }
            }

            return commands.OrderBy(a => a.Name);
        }

        public void Load()
        {
            var anyName = "-ANY-".Translate(5059);
            var notApplicableName = "-NA-".Translate(5060);

            // Each dictionary is created anew. Dictionary.Add throws if the database returns a
            // status id twice or uses -2.
            NormalStatuses = new Dictionary<int, NetLogicStatusViewModel>();
            NormalStatuses.Add(-2, new NetLogicStatusViewModel(-2, notApplicableName, false));

            // Statuses removed on acknowledge are left out of the normal list and appear only as
            // offnormal choices.
            foreach (var status in MstStatDb.GetStatuses().Where(s => !s.DeleteOnAck))
            {
                NormalStatuses.Add(status.Id, new NetLogicStatusViewModel(status.Id, $"{status.NormalName.Translate(status.NumNormal)} [{status.Id}]", false));
            }

            OffnormalStatuses = new Dictionary<int, NetLogicStatusViewModel>();
            OffnormalStatuses.Add(-1, new NetLogicStatusViewModel(-1, anyName, false));
            OffnormalStatuses.Add(-2, new NetLogicStatusViewModel(-2, notApplicableName, false));

            foreach (var status in MstStatDb.GetStatuses())
            {
                // Such statuses are flagged single-sided and marked with a leading star. For id 7
                // with translated name X, the label is "* X [7]", while SortName keeps plain X.
                var star = status.DeleteOnAck ? "* " : string.Empty;
                var name = status.OffNormalName.Translate(status.NumOffNormal);
                OffnormalStatuses.Add(status.Id, new NetLogicStatusViewModel(status.Id, $"{star}{name} [{status.Id}]", status.DeleteOnAck, name));
            }

            DeviceTypes = new Dictionary<int, NetLogicDeviceTypeViewModel>();
            // The -1 any device type is also what GetDeviceTypes sorts to the front.
            DeviceTypes.Add(-1, new NetLogicDeviceTypeViewModel(-1, anyName));

            foreach (var type in MstStatDb.GetDeviceTypes())
            {
                DeviceTypes.Add(type.Id, new NetLogicDeviceTypeViewModel(type.Id, type.Description.Translate(type.NumDescription)));
            }

            // One shared any network, node and device. The node and device have null addresses,
            // which output view models use to drop them from their lists.
            var anyNetwork = new NetLogicNetworkViewModel(-1, anyName);
            var anyNode = new NetLogicNodeViewModel(anyName, null);
            var anyDevice = new NetLogicDeviceViewModel(anyName, null, string.Empty, null);

            anyNetwork.Nodes.Add(anyNode);
            anyNode.Devices.Add(anyDevice);

            Networks = new Dictionary<int, NetLogicNetworkViewModel>();
            Networks.Add(-1, anyNetwork);

            foreach (var network in MatrixDataCache.Networks)
            {
                var netWorkViewModel = new NetLogicNetworkViewModel(network.Address, network.Name);
                // Networks are keyed by address, so two networks with one address make Add throw.
                Networks.Add(network.Address, netWorkViewModel);
                // The same any node instance goes into every network's node set, and the any
                // device into every node's device set.
                netWorkViewModel.Nodes.Add(anyNode);

                foreach (var node in network.Nodes)
                {
                    // A node uses its address as both name and address, so node sets sort by
                    // address.
                    var nodeViewModel = new NetLogicNodeViewModel(node.Address, node.Address);
                    netWorkViewModel.Nodes.Add(nodeViewModel);
                    nodeViewModel.Devices.Add(anyDevice);

                    foreach (var device in node.Devices)
                    {
                        // A device whose type id is missing from DeviceTypes gets a null
                        // DeviceType.
                        nodeViewModel.Devices.Add(new NetLogicDeviceViewModel(device.Address, device.Address, device.Key, DeviceTypes.GetValueOrDefault(device.DeviceType.Id)));
                    }
                }
            }
        }

        public void Clear()
        {
            Networks.Clear();
            DeviceTypes.Clear();
            NormalStatuses.Clear();
            OffnormalStatuses.Clear();
        }
    }
}
