/*
 * Concurrent string queue with an added Clear that dequeues items one at a time until TryDequeue
 * fails.
 */
using System.Collections.Concurrent;

namespace Matrix.Workstation.History
{
    internal sealed class PrinterLoggerQueue : ConcurrentQueue<string>
    {
        public void Clear()
        {
            while (this.TryDequeue(out _))
            {
            }
        }
    }
}
