using System.Collections.Generic;
using Matrix.Common;

namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// Represents a <see cref="DbNetwork"/> that saved into DB.
    /// </summary>
    internal sealed class DbAudioNetwork
    {
        /// <summary>
        /// Network number.
        /// </summary>
        public int NetworkNum { get; }
        /// <summary>
        /// User defined description.
        /// </summary>
        public string Description { get; }

        /// <summary>
        /// <see cref="DbAudioNode"/>.
        /// </summary>
        public IReadOnlyCollection<DbAudioNode> Nodes { get; }

        /// <summary>
        /// <see cref="DbAudioZone"/>
        /// </summary>
        public IEnumerable<DbAudioZone> Zones { get; }

        /// <summary>
        /// Copies only the number and description from the network; the node and zone collections
        /// are stored as passed, so their contents stay tied to the caller's collections.
        /// </summary>
        public DbAudioNetwork(DbNetwork network, IReadOnlyCollection<DbAudioNode> nodes, IEnumerable<DbAudioZone> zones)
        {
            // Throws NullReferenceException if network is null; nodes and zones are not checked
            // and may be null.
            NetworkNum = network.NetworkNum;
            Description = network.Description;
            Nodes = nodes;
            Zones = zones;
        }
    }

    /// <summary>
    /// Represents a <see cref="DbNode"/> that saved into DB.
    /// </summary>
    internal sealed class DbAudioNode
    {
        /// <summary>
        /// <see cref="DbAudioNetwork"/> number.
        /// </summary>
        public int NetworkNum { get; }

        /// <summary>
        /// Node address.
        /// </summary>
        public string NodeAddress { get; }

        /// <summary>
        /// Node description.
        /// </summary>
        public string Description { get; }

        /// <summary>
        /// Devices (<see cref="DbAudioMediaPlayer"/>, <see cref="DbAudioMediaPlayerControlSurface"/>).
        /// </summary>
        public IEnumerable<DbDevice> Devices { get; }

        /// <summary>
        /// Copies the network number, address and description from the node; devices is stored as
        /// passed, with no null check or copy.
        /// </summary>
        public DbAudioNode(DbNode node, IEnumerable<DbDevice> devices)
        {
            // The network number comes from the node itself, so it is not checked against any
            // DbAudioNetwork this node is placed in.
            NetworkNum = node.NetworkNum;
            NodeAddress = node.Address;
            Description = node.Description;
            Devices = devices;
        }       
    }

    /// <summary>
    /// This class is used to determine <see cref="WorkSpaceType.Audio"/> workspaces to delete.
    /// </summary>
    internal sealed class DbAudioZone
    {
        /// <summary>
        /// Stores the two numbers as given, with no range check; the pair is what identifies the
        /// zone.
        /// </summary>
        public DbAudioZone(int networkNum, int zoneNum)
        {
            NetworkNum = networkNum;
            ZoneNum = zoneNum;
        }

        /// <summary>
        /// <see cref="DbNetwork"/> number.
        /// </summary>
        public int NetworkNum { get; }
        /// <summary>
        /// Zone number.
        /// </summary>
        public int ZoneNum { get; }
    }
}
