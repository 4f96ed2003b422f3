/*
 * Node choice for a start point. The parameterless form is a placeholder with key 0, and the other
 * copies a stored node's key and address.
 */
using Matrix.Common;

namespace Matrix.ConfigurationTool.ViewModels
{
    internal sealed class SCSTestNodeViewModel
    {
        public SCSTestNodeViewModel()
        {
            Address = MLStrings.NoneListItem;
        }

        public SCSTestNodeViewModel(DbNode node)
        {
            NodeKey = node.NodeKey;
            Address = node.Address;
        }

        public int NodeKey { get; }
        public string Address { get; }
    }
}
