/*
 * Presents a fixed snapshot of advise events. The constructor copies the given sequence into an
 * array, so later changes to the cache do not alter an instance already published. Empty is one
 * shared instance with no events.
 */
using System.Collections;
using System.Collections.Generic;

namespace Matrix.Workstation.AdviseEvents
{
    internal sealed class AdviseEvents : IReadOnlyCollection<AdviseEvent>
    {
        public static AdviseEvents Empty { get; } = new AdviseEvents(new AdviseEvent[] { });

        public AdviseEvents(IEnumerable<AdviseEvent> events)
        {
            Collection = System.Linq.Enumerable.ToArray(events);
        }

        private IReadOnlyCollection<AdviseEvent> Collection { get; }

        public int Count => Collection.Count;

        public IEnumerator<AdviseEvent> GetEnumerator()
        {
            return Collection.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
