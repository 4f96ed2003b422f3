namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// a control profile node.
    /// </summary>
    internal sealed class DbControlProfileNetworkNode
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DbControlProfileNetworkNode"/> class.
        /// </summary>
        /// <param name="networkNum">The network number.</param>
        /// <param name="nodeAddress">The node address.</param>
        /// <param name="description">The description.</param>
        /// <param name="nodeType">Type of the node.</param>
        public DbControlProfileNetworkNode(int networkNum, string nodeAddress, string description, string nodeType)
        {
            // Plain holder; values are stored without checks.
            NetworkNum = networkNum;
            NodeAddress = nodeAddress;
            Description = description;
            // Node type name, which may be null when the type number has no match.
            NodeType = nodeType;
        }

        /// <summary>
        /// Gets the network number.
        /// </summary>
        public int NetworkNum { get; }

        /// <summary>
        /// Gets the node address.
        /// </summary>
        public string NodeAddress { get; }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public string Description { get; }

        /// <summary>
        /// Gets the type of the node.
        /// </summary>
        public string NodeType { get; }
    }
}
