/*
 * Collects walk test events from the aggregator into a bounded queue and notifies listeners both
 * when an event is added and when the oldest event is dropped.
 */
namespace Matrix.Workstation
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reactive.Linq;

    using Matrix.Common;

    internal sealed class WalkTestService : IDisposable
    {
        public WalkTestService(IEventAggregator eventAggregator) {
            this.EventAggregator = eventAggregator;
            this.EventSubscription = this.EventAggregator.GetEvent<EventUpdateEvent>()
                .Select(e => e.Event)
                .Subscribe(this.OnEventUpdate);
        }

        public event EventHandler<IEvent> EventUpdate;

        public event EventHandler<IEvent> EventDelete;

        private IEventAggregator EventAggregator { get; }

        private IDisposable EventSubscription { get; }

        private ConcurrentQueue<IEvent> Events { get; set; } = new ConcurrentQueue<IEvent>();

        public IEnumerable<IEvent> GetEvents() => this.Events;

        /// <summary>
        /// Replaces the queue instead of emptying it, and raises no EventDelete for the discarded
        /// events.
        /// </summary>
        public void Clear() => this.Events = new ConcurrentQueue<IEvent>();

        public void Dispose() => this.EventSubscription?.Dispose();

        private void OnEventUpdate(IEvent e) {
            // Only walk test events that are off-normal, monitored, reliable and not deleted are
            // kept.
            if(!e.IsWalkTest || !e.IsOffnormal || !e.IsMonitored || e.IsDeleted || !e.IsReliable)
                return;

            this.Events.Enqueue(e);
            this.EventUpdate?.Invoke(this, e);

            // Caps the queue at 4000 events. The 4001st event raises EventUpdate first, and then
            // the oldest event is dequeued and reported through EventDelete.
            while(this.Events.Count > 4000) {
                if(this.Events.TryDequeue(out e))
                    this.EventDelete?.Invoke(this, e);
            }
        }
    }
}
