// Stand-in: the replies of the kernel's NFN properties component (see NfnProperties.cs), with the
// members that the code reads so far.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Matrix.Common
{
    /// <summary>
    /// One object of the NFN tree; SubTreeId names its children's request.
    /// </summary>
    public sealed class NfnTreeItem
    {
        public NfnTreeItem(string id, string text, string subTreeId)
        {
            Id = id;
            Text = text;
            SubTreeId = subTreeId;
        }

        public string Id { get; }

        public string Text { get; }

        public string SubTreeId { get; }

        /// <summary>The item above this one; a root item has none.</summary>
        public string ParentId { get; set; }

        public bool IsRoot { get; set; }

        public bool IsOnline { get; set; }

        public bool HasSubTree { get; set; }

        /// <summary>Whether the service sends the children in the order they are to be shown.</summary>
        public bool IsSorted { get; set; }

        public string PropertyPageId { get; set; }

        public string CommandSetId { get; set; }

        /// <summary>The panel object behind the item.</summary>
        public NfnTreeItemNfnObject NfnObject { get; set; } = new NfnTreeItemNfnObject();

        public NfnWalkTestConfiguration WalkTestConfiguration { get; set; } = new NfnWalkTestConfiguration();
    }

    /// <summary>
    /// The panel object of a tree item: its network, node and data-structure number.
    /// </summary>
    public sealed class NfnTreeItemNfnObject
    {
        public int Network { get; set; }

        public int Node { get; set; }

        /// <summary>The node's type as the NFN names it; 0 when the object is not a node.</summary>
        public int NodeType { get; set; }

        /// <summary>The point's data-structure number (see NfnProperties.GetNfnDsNum); 0 when it is none.</summary>
        public int DsNum { get; set; }

        public bool IsNode { get; set; }
    }

    /// <summary>
    /// Where a device lies in the tree: its item and the sub-trees to load from the root down.
    /// </summary>
    public sealed class NfnTreeItemLocation
    {
        public NfnTreeItemLocation(string treeItemId, IEnumerable<string> subTreeIds, bool isMatch)
        {
            TreeItemId = treeItemId;
            SubTreeIds = subTreeIds;
            IsMatch = isMatch;
        }

        public string TreeItemId { get; }

        public IEnumerable<string> SubTreeIds { get; }

        /// <summary>
        /// False when only a near object was found, not the device itself.
        /// </summary>
        public bool IsMatch { get; }
    }

    public enum NfnCommandResultType
    {
        Success,
        Failure,
        Error
    }

    public sealed class NfnCommandResult
    {
        public NfnCommandResult(NfnCommandResultType resultType, string message)
        {
            ResultType = resultType;
            Message = message;
        }

        public NfnCommandResultType ResultType { get; }

        public string Message { get; }
    }

    /// <summary>
    /// The reply of a panel that could not answer the request for TargetId.
    /// </summary>
    public sealed class NfnError
    {
        public NfnError(string targetId)
        {
            TargetId = targetId;
        }

        public string TargetId { get; }
    }

    /// <summary>The property page of a tree item: its rows, in order.</summary>
    public sealed class NfnPropertyPage : IEnumerable<NfnProperty>
    {
        private readonly List<NfnProperty> properties;

        public NfnPropertyPage(IEnumerable<NfnProperty> properties)
        {
            this.properties = properties.ToList();
        }

        public IEnumerator<NfnProperty> GetEnumerator() => properties.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>One row of a property page: its name and values, or a header.</summary>
    public sealed class NfnProperty
    {
        public string Text { get; set; }

        public IEnumerable<string> Values { get; set; } = new string[0];

        public bool IsHeader { get; set; }

        public bool IsEditable { get; set; }

        public int MaxLength { get; set; }

        /// <summary>The id that a new value is saved under.</summary>
        public string UpdateId { get; set; }
    }

    /// <summary>The answer to a property change.</summary>
    public sealed class NfnPropertyUpdateResult
    {
        public bool IsSuccess { get; set; }
    }
}
