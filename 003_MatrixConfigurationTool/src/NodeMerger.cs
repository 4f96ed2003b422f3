/*
 * Maps every source node onto the destination under its converted network. An existing destination
 * node with the same address on that network is reused, and otherwise a new node is created with
 * the old address, description and type. Nodes on networks without a network conversion are left
 * out. The collected pairs become the lookup that monitoring profile merging uses.
 */
using System.Collections.Generic;
using System.Linq;
using Matrix.Common;

namespace Matrix.ConfigurationTool
{
    internal sealed class NodeMerger : DatabaseMergeStep
    {
        public NodeMerger(IMatrixDB sourceDb, IMatrixDB destinationDb, SystemDirectoryMerger fileSystem,
            IProgressReporter progressReporter, IEnumerable<NetworkConversion> networkConversions)
            : base(sourceDb, destinationDb, fileSystem, progressReporter)
        {
            // Keyed by legacy network number; ToDictionary throws if two conversions share one.
            NetworkConversions = networkConversions.ToDictionary(x => x.Legacy.NetworkNum);
        }

        private Dictionary<int, NetworkConversion> NetworkConversions { get; }

        public NodeConversionLookup Run()
        {
            var nodes = GetNodes(SourceDb);
            // Destination nodes are indexed once, before the loop, by the same network|address key
            // the lookup uses; a duplicate key makes ToDictionary throw.
            var destination = GetNodes(DestinationDb).ToDictionary(n => NodeConversion.BuildKey(n.NetworkNum, n.Address));
            var conversions = new List<NodeConversion>();

            nodes.ForEachWithProgress(old =>
            {
                var newNetwork = NetworkConversions.GetValueOrDefault(old.NetworkNum);
                if (newNetwork == null)
                {
                    return;
                }

                // Only the network number changes. For example, legacy node 1|N003, with network 1
                // converted to 4, is looked up as 4|N003.
                if (!destination.TryGetValue(NodeConversion.BuildKey(newNetwork.New.NetworkNum, old.Address), out var @new))
                {
                    // NewNode fills @new by ref when no matching node exists.
                    DestinationDb.NewNode(ref @new, newNetwork.New.NetworkNum, old.Address, old.Description, old.NodeType);
                }

                conversions.Add(new NodeConversion(old, @new));
            }, ProgressReporter);

            return new NodeConversionLookup(conversions);
        }

        private static List<DbNode> GetNodes(IMatrixDB db)
        {
            // Nodes are listed per network, so every network is enumerated and the results are
            // flattened into one list.
            return db.GetNetworkList().ToList().SelectMany(net => db.GetNodeList(net.NetworkNum).ToList()).ToList();
        }
    }
}
