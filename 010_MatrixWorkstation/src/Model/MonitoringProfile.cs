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
            NodeExclusions = new HashSet<string>(nodeExclusions.Select(a => Node.GetKey(a.NetworkNum, a.NodeAddress)));
            StatusExclusions = new HashSet<int>(statusExclusions.Select(a => a.Status));
        }

        public int Id { get; }

        public string Name { get; }

        private HashSet<string> NodeExclusions { get; }

        private HashSet<int> StatusExclusions { get; }

        public bool IsIncluded(int network, string node) => !NodeExclusions.Contains(Node.GetKey(network, node));

        public bool IsIncluded(int status) => !StatusExclusions.Contains(status);

        public bool IsIncluded(int status, int network, string node) => IsIncluded(status) && IsIncluded(network, node);
    }
}
