/*
 * Comparer that orders event rows by ascending Priority, then by sequence number through
 * EventHelper.CompareSequences.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Matrix.Common;

namespace Matrix.Workstation.ViewModels
{
    sealed class EventsPaneEventViewModelPriorityComparer : IComparer<EventsPaneEventViewModel>, IComparer
    {
        public int Compare(EventsPaneEventViewModel x, EventsPaneEventViewModel y)
        {
            // Null arguments are handed to NullCompare, so the priority and sequence comparison
            // only runs on two real rows.
            if (x == null || y == null)
            {
                return x.NullCompare(y);
            }

            var result = x.Priority.CompareTo(y.Priority);
            if (result == 0)
            {
                result = EventHelper.CompareSequences(x.SequenceNumber, y.SequenceNumber);
            }
            if (result == 0)
            {
                // Hash codes break remaining ties so that two distinct rows with equal priority
                // and sequence rarely compare as equal.
                result = x.GetHashCode().CompareTo(y.GetHashCode());
            }

            return result;
        }

        int IComparer.Compare(object x, object y)
        {
            return Compare((EventsPaneEventViewModel)x, (EventsPaneEventViewModel)y);
        }
    }
}
