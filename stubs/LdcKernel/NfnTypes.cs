// Stand-in: the replies of the kernel's NFN properties component (see NfnProperties.cs), with the
// members that the code reads so far.
using System.Collections.Generic;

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

    /// <summary>The property page of a tree item.</summary>
    public sealed class NfnPropertyPage
    {
    }

    /// <summary>The commands of a tree item.</summary>
    public sealed class NfnCommandCollection
    {
    }

    /// <summary>The walk-test state of a node.</summary>
    public sealed class NfnNodeWalkTestState
    {
    }

    /// <summary>The answer to a walk-test command.</summary>
    public sealed class NfnWalkTestCommandResult
    {
    }

    /// <summary>The answer to a property change.</summary>
    public sealed class NfnPropertyUpdateResult
    {
    }
}
