namespace Matrix.Workstation
{
    using System.Collections.Generic;
    using Matrix.Common;

    /// <summary>
    /// Orders events by priority (the lowest number first), then by sequence number, so the
    /// earlier of two equal-priority events comes first.
    /// </summary>
    internal sealed class EventPriorityComparer : IComparer<IEvent>
    {
        public int Compare(IEvent x, IEvent y)
        {
            if (x == null || y == null)
                return x.NullCompare(y);

            var result = x.Priority.CompareTo(y.Priority);
            return result != 0 ? result : EventHelper.CompareSequences(x.SequenceNumber, y.SequenceNumber);
        }
    }
}
