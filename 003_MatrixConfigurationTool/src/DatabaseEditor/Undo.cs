using System.Collections.Generic;
using System.Linq;

namespace Matrix.ConfigurationTool.DatabaseEditor
{
    /// <summary>
    /// One step of undo: the changes of one edit, paste or delete.
    /// </summary>
    internal sealed class Undo
    {
        public Undo(params PropertyChange[] changes)
        {
            Changes = changes;
        }

        public IReadOnlyCollection<PropertyChange> Changes { get; }

        /// <summary>Reverts the changes, the last first.</summary>
        public void Execute() => Changes.Reverse().ToList().ForEach(change => change.Revert());

        /// <summary>
        /// Whether this step is a single change that <paramref name="other"/> also holds.
        /// </summary>
        public bool IsPartOf(Undo other) => Changes.Count == 1 && other.Changes.Any(change => change.IsSameAs(Changes.First()));
    }
}
