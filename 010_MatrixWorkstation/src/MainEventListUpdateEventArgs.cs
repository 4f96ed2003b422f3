/*
 * Immutable payload for MainEventListService.Update, holding the event, whether it was added or
 * removed, and its list. For a Remove, the list reflects the event's previous acknowledgment
 * state.
 */
namespace Matrix.Workstation
{
    using System;

    internal sealed class MainEventListUpdateEventArgs : EventArgs
    {
        public MainEventListUpdateEventArgs(
            IEvent @event, MainEventListService.Action action, MainEventListService.ListType listType
        ) {
            this.Event = @event;
            this.Action = action;
            this.ListType = listType;
        }

        public IEvent Event { get; }

        public MainEventListService.Action Action { get; }

        public MainEventListService.ListType ListType { get; }
    }
}
