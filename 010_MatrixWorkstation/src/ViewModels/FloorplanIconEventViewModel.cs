/*
 * Wraps an event for display on a floorplan icon and adds two flags: whether it is the top event
 * and whether it has linked media. Every other property reads through to the event model on each
 * access, so the values follow the model. A shared comparer orders instances by their models'
 * event priority.
 */
using System.Collections.Generic;

namespace Matrix.Workstation.ViewModels
{
    internal sealed class FloorplanIconEventViewModel
    {
        private static IComparer<FloorplanIconEventViewModel> _comparer;

        public FloorplanIconEventViewModel(IEvent @event, bool isTopEvent, bool hasLinkedMedia)
        {
            Model = @event;
            IsHighestPriority = isTopEvent;
            HasLinkedMedia = hasLinkedMedia;
        }

        /// <summary>
        /// Rewraps the same event with a new top-event flag and keeps its linked-media flag.
        /// </summary>
        public FloorplanIconEventViewModel(FloorplanIconEventViewModel @event, bool isTopEvent)
            : this(@event.Model, isTopEvent, @event.HasLinkedMedia)
        { }

        private IEvent Model { get; }

        public bool IsHighestPriority { get; }

        public bool HasLinkedMedia { get; }

        public string Key => Model.Key;

        public string Description => Model.GetDetailedEventStatus();

        public bool IsOffnormal => Model.IsOffnormal;

        public bool IsClientAcknowledged => Model.IsClientAcknowledged;

        public bool IsInMainEventList => Model.IsInMainEventList;

        public System.Windows.Media.Color? Color => Model.StatusClass?.Color.ToColor();

        /// <summary>
        /// Created on first use and cached in the static field.
        /// </summary>
        public static IComparer<FloorplanIconEventViewModel> Comparer => _comparer ?? (_comparer = new EventComparer());

        private sealed class EventComparer : IComparer<FloorplanIconEventViewModel>
        {
            public int Compare(FloorplanIconEventViewModel x, FloorplanIconEventViewModel y)
            {
                // A null wrapper is passed on as a null model.
                return InnerComparer.Compare(x?.Model, y?.Model);
            }

            private EventPriorityComparer InnerComparer { get; } =  new EventPriorityComparer();
        }
    }
}
