/*
 * Models the panel networks and the gateways that reach them. The cache fills each Network's
 * internal node and gateway lists during Load. Callers see those lists only as read-only
 * sequences. A Gateway is identified by a "network|ip" key, which GetGateway matches.
 */
using System.Collections.Generic;
using Matrix.Common.Db;

namespace Matrix.Workstation
{
    /// <summary>
    /// A panel network (or the site, network 1) with its nodes and gateways.
    /// </summary>
    public interface INetwork
    {
        int Address { get; }

        AppType NetworkType { get; }

        string Name { get; }

        IEnumerable<INode> Nodes { get; }

        IEnumerable<IGateway> Gateways { get; }
    }

    public sealed class Network : INetwork
    {
        /// <summary>
        /// Only the address is fixed. Load sets NetworkType and Name afterwards.
        /// </summary>
        public Network(int address)
        {
            Address = address;
        }

        public int Address { get; }

        public AppType NetworkType { get; set; }

        public string Name { get; set; }

        public IEnumerable<INode> Nodes => NodeList;

        public IEnumerable<IGateway> Gateways => GatewayList;

        /// <summary>
        /// Internal, so only code in this assembly adds to it, as AddNode does. Callers read it
        /// through Nodes.
        /// </summary>
        internal List<Node> NodeList { get; } = new List<Node>();

        internal List<Gateway> GatewayList { get; } = new List<Gateway>();
    }

    /// <summary>
    /// A gateway through which the workstation reaches a network.
    /// </summary>
    public interface IGateway
    {
        string Key { get; }

        string IpAddress { get; }

        INetwork Network { get; }
    }

    public sealed class Gateway : IGateway
    {
        public Gateway(Network network, string ipAddress)
        {
            Network = network;
            IpAddress = ipAddress;
            // The key is computed once here, so it stays valid because Network.Address and the IP
            // address cannot change afterwards.
            Key = GetKey(network.Address, ipAddress);
        }

        public string Key { get; }

        public string IpAddress { get; }

        public INetwork Network { get; }

        /// <summary>
        /// Network 3 gives "3|" followed by the IP text. The format matches Node.GetKey, but
        /// gateway and node keys live in separate lookups.
        /// </summary>
        public static string GetKey(int network, string ipAddress) => $"{network}|{ipAddress}";
    }
}
