/*
 * Mutable node of the device tree as parsed from a reply; Parent is null for items directly under
 * the root, and HasParent reports that.
 */
namespace Matrix.Workstation.IxdaRen
{
    internal sealed class IxdaRenTreeItem
    {
        public bool HasProperties { get; set; }

        public bool HasSubTree { get; set; }

        public string Text { get; set; }

        public string DeviceId { get; set; }

        public int Commands { get; set; }

        public string Parent { get; set; }

        public bool HasParent => Parent != null;
    }
}
