using System.Collections.Generic;
using Matrix.Common.Db;

namespace Matrix.Workstation
{
    /// <summary>
    /// A node (panel or appliance) of a network and its devices.
    /// </summary>
    public interface INode
    {
        string Address { get; }

        NodeType NodeType { get; }

        /// <summary>The IP address of the appliance that the node stands for; null for a panel.</summary>
        string ControlledIpAddress { get; }

        string Description { get; }

        /// <summary>Whether this workstation has control of the node.</summary>
        bool HasControl { get; }

        string Key { get; }

        IEnumerable<IDevice> Devices { get; }

        INetwork Network { get; }
    }

    public sealed class Node : INode
    {
        public Node(Network network, string address)
        {
            Network = network;
            Address = address;
            Key = GetKey(network.Address, address);
        }

        public string Address { get; }

        public NodeType NodeType { get; set; }

        public string ControlledIpAddress { get; set; }

        public string ControlledAppKey { get; set; }

        public string Description { get; set; }

        public bool HasControl { get; set; }

        public string Key { get; }

        public IEnumerable<IDevice> Devices => DeviceList;

        public INetwork Network { get; }

        internal List<Device> DeviceList { get; } = new List<Device>();

        /// <summary>The key of a node in the cache: its network and address.</summary>
        public static string GetKey(int network, string node) => $"{network}|{node}";
    }
}
