using System.Collections.Generic;

namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// A network with the nodes that can take part in a monitoring profile, as built by
    /// MonitoringProfileDatabase.
    /// </summary>
    internal sealed class DbMonitoringProfileNetwork
    {
        public DbMonitoringProfileNetwork(int networkNum, string description, IEnumerable<DbMonitoringProfileNetworkNode> nodes)
        {
            NetworkNum = networkNum;
            Description = description;
            Nodes = nodes;
        }

        public int NetworkNum { get; }

        public string Description { get; }

        public IEnumerable<DbMonitoringProfileNetworkNode> Nodes { get; }
    }

    /// <summary>
    /// A node of a monitoring profile network; NodeType is the name of its type, or null.
    /// </summary>
    internal sealed class DbMonitoringProfileNetworkNode
    {
        public DbMonitoringProfileNetworkNode(string nodeAddress, string description, string nodeType)
        {
            NodeAddress = nodeAddress;
            Description = description;
            NodeType = nodeType;
        }

        public string NodeAddress { get; }

        public string Description { get; }

        public string NodeType { get; }
    }
}
