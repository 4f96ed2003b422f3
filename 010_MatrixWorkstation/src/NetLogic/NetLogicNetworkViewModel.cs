/*
 * Holds one selectable network and its nodes, kept sorted by node name using ordinal comparison.
 */
using System;
using System.Collections.Generic;

namespace Matrix.Workstation.NetLogic
{
    internal sealed class NetLogicNetworkViewModel : NamedValue
    {
        public ICollection<NetLogicNodeViewModel> Nodes { get; } = new SortedSet<NetLogicNodeViewModel>(new NodeComparer());

        public NetLogicNetworkViewModel(int id, string name) : base(id, name) { }

        private class NodeComparer : IComparer<NetLogicNodeViewModel>
        {
            public int Compare(NetLogicNodeViewModel x, NetLogicNodeViewModel y)
            {
                if (x == null || y == null)
                {
                    return Comparable.NullCompare(x, y);
                }

                // Equal names fall back to hash codes, so distinct nodes with one name can both
                // stay in the set. Adding the same instance again compares equal and is ignored,
                // which lets the cache share its any node.
                int result = string.Compare(x.Name, y.Name, StringComparison.Ordinal);

                if (result == 0)
                {
                    result = x.GetHashCode().CompareTo(y.GetHashCode());
                }

                return result;
            }
        }
    }
}
