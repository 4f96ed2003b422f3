/*
 * Turns a message plus an optional network, node or device into a full HistoryRecord and passes it
 * to SystemLogger. Each overload that takes a message and a target ends in the private
 * four-argument Log, which fills every record column from the parts it has and puts fixed text in
 * the rest. The address-based overload looks addresses up in IMatrixDataCache. When a lookup
 * misses, it builds a nested UnknownNetwork, UnknownNode or UnknownDevice so the record can still
 * be written. Message-only entries and prebuilt records skip this and go straight to SystemLogger.
 */
using System;
using System.Globalization;
using System.Linq;
using Matrix.Common;
using Matrix.Common.Db;

namespace Matrix.Workstation.History
{
    internal sealed class CommandLogger
    {
        public CommandLogger(SystemLogger systemLogger, IMatrixDataCache matrixDataCache)
        {
            SystemLogger = systemLogger;
            MatrixDataCache = matrixDataCache;
        }

        private SystemLogger SystemLogger { get; }

        private IMatrixDataCache MatrixDataCache { get; }

        public void Log(string message)
        {
            // The null is cast to IDevice so the call resolves to SystemLogger's device overload,
            // and no history record is built here.
            SystemLogger.Log(message, (IDevice)null);
        }

        public void Log(string message, INetwork network)
        {
            Log(message, network, null, null);
        }

        public void Log(string message, INode node)
        {
            // The panel's key is built from the node's network address, the node address and the
            // fixed device address "PANEL".
            var panelDevice = MatrixDataCache.GetDevice(Device.GetKey(node.Network.Address, node.Address, "PANEL"));
            if (panelDevice != null)
            {
                // Normally use the panel device if it is available.  This will load the panel device name in the history record.
                Log(message, panelDevice);
                return;
            }
            
            // Just use the node if the panel device is not installed.
            Log(message, node.Network, node, null);
        }

        /// <summary>
        /// Each address that is given is looked up in the cache; a miss creates an Unknown object
        /// holding that address, so the record still shows the address that was requested. An
        /// address left null leaves that level null, and the private Log then writes "N/A" for it.
        /// </summary>
        public void Log(string message, int networkAddress, string nodeAddress = null, string deviceAddress = null)
        {
            // Example: if network 5 is not cached, an UnknownNetwork is created and named from
            // "Network %1" with 5.
            var network = MatrixDataCache.GetNetwork(networkAddress) ?? new UnknownNetwork(networkAddress);
            
            INode node = null;
            if (nodeAddress != null)
            {
                node = MatrixDataCache.GetNode(Node.GetKey(networkAddress, nodeAddress)) ?? new UnknownNode(nodeAddress, network);
            }
            
            IDevice device = null;
            if (deviceAddress != null)
            {
                // UnknownDevice reads node.Network and node.Address in its constructor, so this
                // branch depends on the node built just above.
                device = MatrixDataCache.GetDevice(Device.GetKey(networkAddress, nodeAddress, deviceAddress)) ?? new UnknownDevice(deviceAddress, node);
            }
            
            Log(message, network, node, device);
        }

        public void Log(string message, IDevice device)
        {
            // device.Node and its Network must be non-null, because they supply the network and
            // node columns.
            Log(message, device.Node.Network, device.Node, device);
        }

        public void Log(HistoryRecord record, INode node)
        {
            SystemLogger.Log(record, node);
        }

        /// <summary>
        /// Sets fixed defaults for every record: status class "Normal", an empty alarm id and
        /// hierarchy, no action flag, and action "N/A". The stamp and receipt time come from two
        /// separate DateTime.Now reads.
        /// </summary>
        private void Log(string message, INetwork network, INode node, IDevice device)
        {
            var stamp = DateTime.Now;
            var receiptTime = DateTime.Now;
            var utcReceiptTime = DateTime.UtcNow;
            var eventInfo = string.Empty;
            var statusClass = "Normal".Translate(1229);
            var alarmId = string.Empty;
            var eventDescription = message;
            var hasActionFlag = false;
            var actionDescription = "N/A".Translate(5822);
            var hierarchy = string.Empty;
            var netNum = network.Address;
            var netAlias = network.Name.DefaultIfEmpty(" ");
            // With no node, the node address and alias columns show "N/A" and the node type shows
            // "Node Not Defined".
            var nodeAddress = node?.Address ?? "N/A".Translate(5822);
            var nodeAlias = node != null ? node.Description : "N/A".Translate(5822);
            var nodeType = node?.NodeType?.Name ?? "Node Not Defined";
            // With a node but no device, the point address becomes "PANEL", the same device
            // address that Log(message, INode) looks up.
            var pointAddress = device?.Address ?? (node != null ? "PANEL" : "N/A".Translate(5822));
            // pointAlias stays null when there is no device, while pointDescription below falls
            // back to an empty string.
            var pointAlias = device?.Description.DefaultIfEmpty(string.Empty);
            var pointDescription = device?.Description.DefaultIfEmpty(string.Empty) ?? string.Empty;
            var pointType = GetDeviceType(device, node);
            // A device with no icons, or a first icon with no screens, gives an empty screen path.
            var screen = device?.Icons.FirstOrDefault()?.Screens.FirstOrDefault()?.Screen.GetScreenPath() ?? string.Empty;
            
            var historyRecord = new HistoryRecord(
                stamp,
                receiptTime,
                utcReceiptTime,
                eventInfo,
                statusClass,
                alarmId,
                eventDescription,
                hasActionFlag,
                actionDescription,
                hierarchy,
                netNum,
                netAlias,
                nodeAddress,
                nodeAlias,
                nodeType,
                pointAddress,
                pointAlias,
                pointDescription,
                pointType,
                screen);

            SystemLogger.Log(historyRecord, node);
        }

        /// <summary>
        /// Checks in order: a device that has a DeviceType gives its translated description;
        /// otherwise any node gives "Control Panel"; with neither, the result is "Device Type
        /// Unavailable".
        /// </summary>
        private static string GetDeviceType(IDevice device, INode node)
        {
            if (device?.DeviceType is object)
            {
                return device.DeviceType.Description.Translate(device.DeviceType.NumDescription);
            }
            else if (node is object)
            {
                return "Control Panel".Translate(4088);
            }
            else
            {
                return "Device Type Unavailable".Translate(833);
            }
        }

        /// <summary>
        /// Used for a network address the cache does not know. It has no nodes or gateways, and its
        /// type is Id 0, "Unknown".
        /// </summary>
        private class UnknownNetwork : INetwork
        {
            public UnknownNetwork(int address)
            {
                this.Address = address;
                this.Name = "Network %1".Translate(8317, address.ToString(CultureInfo.CurrentCulture));
            }

            public int Address { get; }

            public AppType NetworkType { get; } = new AppType { Id = 0, Name = "Unknown", ShortName = "UNK" };

            public string Name { get; }

            public System.Collections.Generic.IEnumerable<INode> Nodes { get; } = Enumerable.Empty<INode>();

            public System.Collections.Generic.IEnumerable<IGateway> Gateways { get; } = Enumerable.Empty<IGateway>();
        }

        /// <summary>
        /// Used for an uncached node address. Its description is empty and its NodeType is named
        /// "Node Not Defined", the same text the record uses when a node has no type. Its key is
        /// built with Node.GetKey, the same way cached nodes get theirs.
        /// </summary>
        private class UnknownNode : INode
        {
            public UnknownNode(string address, INetwork network)
            {
                this.Address = address;
                this.Network = network;
                this.Key = Node.GetKey(network.Address, address);
            }

            public string Address { get; }

            public NodeType NodeType { get; } = new NodeType { Id = 0, Name = "Node Not Defined" };

            public string ControlledIpAddress { get; }

            public string Description { get; } = string.Empty;

            public bool HasControl { get; }

            public string Key { get; }

            public System.Collections.Generic.IEnumerable<IDevice> Devices { get; } = Enumerable.Empty<IDevice>();

            public INetwork Network { get; }
        }

        /// <summary>
        /// The constructor reads node.Network.Address and node.Address, so it needs a non-null
        /// node. Its description and icon list are empty, which leaves the record's point
        /// description and screen columns empty.
        /// </summary>
        private class UnknownDevice : IDevice
        {
            public UnknownDevice(string address, INode node)
            {
                this.Address = address;
                this.Node = node;
                this.Key = Device.GetKey(node.Network.Address, node.Address, address);
            }

            public string Address { get; }

            public string Description { get; } = string.Empty;

            public string PointAlias { get; } = string.Empty;

            public DeviceType DeviceType { get; } = new DeviceType(0, "Device Type Unavailable", 833, null, false, 0);

            public System.Collections.Generic.IEnumerable<IEvent> Events { get; } = Enumerable.Empty<IEvent>();

            public System.Collections.Generic.IEnumerable<DeviceFileLink> FileLinks { get; } = Enumerable.Empty<DeviceFileLink>();

            public System.Collections.Generic.IEnumerable<IIcon> Icons { get; } = Enumerable.Empty<IIcon>();

            public System.Collections.Generic.List<IDevice> AssignedSCSIDevices { get; } = new System.Collections.Generic.List<IDevice>();

            public string Key { get; }

            public INode Node { get; }

            public int DeviceId { get; }

            public int EventCount { get; }

            public int AutoNavigation { get; }

            public int SCSWeeklyTestTimeOut { get; }

            public SmokeControlDeviceCommand DeviceCommand { get; }

            public SmokeControlDevices SmokeControlDevice { get; set; }

            public SmokeControlTimeOutDevices SmokeControlTimeOutDevice { get; }
        }
    }
}
