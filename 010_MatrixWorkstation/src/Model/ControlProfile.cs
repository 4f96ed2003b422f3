using System.Collections.Generic;
using System.Linq;
using Matrix.Common;

namespace Matrix.Workstation
{
    /// <summary>
    /// A control profile: the nodes whose control a workstation requests for its user.
    /// </summary>
    public sealed class ControlProfile
    {
        public ControlProfile(DbControlProfile profile, IEnumerable<INode> nodes)
        {
            Id = profile.ControlProfileKey;
            Name = profile.Description;
            Nodes = nodes.ToList();
        }

        public int Id { get; }

        public string Name { get; }

        public IEnumerable<INode> Nodes { get; }

        public bool HasNode(int network, string node) => Nodes.Any(n => n.Network.Address == network && n.Address == node);
    }
}
