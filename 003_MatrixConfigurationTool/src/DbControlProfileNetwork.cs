using System.Collections.Generic;

namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// A network with the nodes that can take part in a control profile, as built by
    /// ControlProfileDatabase.
    /// </summary>
    internal sealed class DbControlProfileNetwork
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DbControlProfileNetwork"/> class.
        /// </summary>
        /// <param name="networkNum">The network number.</param>
        /// <param name="description">The description.</param>
        /// <param name="nodes">The nodes.</param>
        public DbControlProfileNetwork(int networkNum, string description, IEnumerable<DbControlProfileNetworkNode> nodes)
        {
            NetworkNum = networkNum;
            Description = description;
            // Stored as given; when it comes from GetNetworksAndNodes it is a lazy query that
            // reads the database each time it is enumerated.
            Nodes = nodes;
        }

        /// <summary>
        /// Gets the network number.
        /// </summary>
        public int NetworkNum { get; }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public string Description { get; }

        /// <summary>
        /// Gets the nodes.
        /// </summary>
        public IEnumerable<DbControlProfileNetworkNode> Nodes { get; }
    }
}
