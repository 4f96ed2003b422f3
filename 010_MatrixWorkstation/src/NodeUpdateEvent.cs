/*
 * Immutable message carrying the node that was updated.
 */
using Matrix.Common;

namespace Matrix.Workstation
{
    internal sealed class NodeUpdateEvent
    {
        public NodeUpdateEvent(INode node)
        {
            Node = node;
        }

        public INode Node { get; }
    }
}
