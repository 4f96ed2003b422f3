/*
 * Extension method that builds a node's label from an optional network name prefix, followed by
 * either the node description or the node address.
 */
using System;
using System.Text;
using Matrix.Common;

namespace Matrix.Workstation.ViewModels
{
    static class NodeExtensions
    {
        public static string ToString(this INode source, DeviceLabelFormat format)
        {
            var sb = new StringBuilder();
            if (format.NetLabel == NetworkDisplay.NetworkName)
            {
                sb.Append(source.Network.Name).Append(" ");
            }

            // When NodeDescription is selected but the description is empty, the next branch falls
            // back to the address. Any other NodeLabel adds nothing.
            if (format.NodeLabel == NodeDisplay.NodeDescription && !string.IsNullOrEmpty(source.Description))
            {
                sb.Append(source.Description);
            }
            else if (format.NodeLabel.In(NodeDisplay.NodeDescription, NodeDisplay.NodeNumber))
            {
                sb.Append(source.Address);
            }

            // Trim removes the space left after the network name when no node part follows. For
            // example, "NetName " becomes "NetName".
            return sb.ToString().Trim();
        }
    }
}
