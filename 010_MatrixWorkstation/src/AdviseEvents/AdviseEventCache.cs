/*
 * Keeps the most recent advise events in a bounded first-in, first-out queue that several threads
 * can write to. Add appends an event and then drops the oldest entries until at most MaxCount
 * (100) remain. Enumeration walks a snapshot of the current queue.
 */
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Matrix.Workstation.AdviseEvents
{
    internal sealed class AdviseEventCache : IEnumerable<AdviseEvent>
    {
        public static int MaxCount { get; } = 100;

        private ConcurrentQueue<AdviseEvent> Queue { get; set; } = new ConcurrentQueue<AdviseEvent>();

        public void Add(AdviseEvent e)
        {
            Queue.Enqueue(e);

            while (Queue.Count > MaxCount)
            {
                Queue.TryDequeue(out _);
            }
        }

        public void Clear()
        {
            // Clear swaps in a new queue, so an enumeration already started on the old queue is
            // not affected.
            Queue = new ConcurrentQueue<AdviseEvent>();
        }

        public IEnumerator<AdviseEvent> GetEnumerator()
        {
            return Queue.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
