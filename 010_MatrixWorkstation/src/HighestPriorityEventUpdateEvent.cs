/*
 * Immutable message pairing an event with a flag that tells whether it is the newest event; both
 * values are fixed at construction.
 */
using Matrix.Common;

namespace Matrix.Workstation
{
    internal sealed class HighestPriorityEventUpdateEvent
    {
        public HighestPriorityEventUpdateEvent(IEvent @event, bool isNewestEvent)
        {
            Event = @event;
            IsNewestEvent = isNewestEvent;
        }

        public IEvent Event { get; }
        public bool IsNewestEvent { get; }
    }
}
