/*
 * Turns a monitoring profile's rows into set lookups. Excluded nodes become "network|address"
 * keys, and excluded statuses become a set of numbers, so each IsIncluded check is a hash lookup.
 */
using System.Collections.Generic;
using System.Linq;
using Matrix.Common;

namespace Matrix.Workstation
{
    /// <summary>
    /// A monitoring profile: the nodes and statuses whose events a workstation leaves out.
    /// </summary>
    public sealed class MonitoringProfile
    {
        public MonitoringProfile(DbMonitoringProfile profile, IEnumerable<DbMonitoringProfileAssignment> nodeExclusions, IEnumerable<DbMonitoringProfileAssignment> statusExclusions)
        {
            Id = profile.MonitoringProfileKey;
            Name = profile.Description;
            // These are new Node objects on new Network objects holding only their addresses, not
            // the cache's instances, so their types and descriptions are unset.
            NodeExclusions = nodeExclusions.Select(a => (INode)new Node(new Network(a.NetworkNum), a.NodeAddress)).ToList();
            // Keys are built with Node.GetKey, as NodeMap's are. Excluding node "5" on network 2
            // stores "2|5", so IsIncluded(2, "5") is false.
            NodeExclusionKeys = new HashSet<string>(NodeExclusions.Select(n => Node.GetKey(n.Network.Address, n.Address)));
            StatusExclusions = new HashSet<int>(statusExclusions.Select(a => a.Status));
        }

        public int Id { get; }

        public string Name { get; }

        /// <summary>The nodes left out, each by its network and address only.</summary>
        public IReadOnlyList<INode> NodeExclusions { get; }

        private HashSet<string> NodeExclusionKeys { get; }

        private HashSet<int> StatusExclusions { get; }

        public bool IsIncluded(int network, string node) => !NodeExclusionKeys.Contains(Node.GetKey(network, node));

        public bool IsIncluded(int status) => !StatusExclusions.Contains(status);

        /// <summary>
        /// An event passes only if neither its status nor its node is excluded. For status 4 on
        /// node "2|5", either exclusion alone makes this false.
        /// </summary>
        public bool IsIncluded(int status, int network, string node) => IsIncluded(status) && IsIncluded(network, node);
    }
}
