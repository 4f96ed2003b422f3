/*
 * Keeps one arm/disarm event per device, fed by two event-aggregator streams. Event updates
 * replace or add the stored entry, and monitoring-profile updates recompute which stored events
 * are monitored. Both paths raise Updated so that event lists reading from this source refresh.
 * Readers get the stored events through GetEvents or by enumerating the cache, and Dispose ends
 * both subscriptions.
 */
namespace Matrix.Workstation
{
    using Common;
    using System;
    using System.Collections;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reactive.Linq;
    using ViewModels;

    /// <summary>
    /// Stores only copies built by ToOffnormalEvent, so every stored value is an Event whose
    /// offnormal and reliable flags are set.
    /// </summary>
    internal sealed class ArmDisarmEventCache : IDisposable, IEventListEventSource, IEnumerable<IEvent>
    {
        public ArmDisarmEventCache(IEventAggregator eventAggregator)
        {
            EventAggregator = eventAggregator;
            // The subscriptions start in the constructor, so updates published before construction
            // are not seen here.
            Subscriptions = new List<IDisposable>
                                {
                                    EventAggregator.GetEvent<EventUpdateEvent>().Select(e => e.Event).Subscribe(OnEventUpdate),
                                    EventAggregator.GetEvent<EventMonitoringUpdateEvent>().Subscribe(OnEventMonitoringUpdate)
                                };
        }

        public event EventHandler<IEvent> EventUpdated;

        public event EventHandler Updated;

        private IEventAggregator EventAggregator { get; }

        /// <summary>
        /// Keyed by the device key with ordinal comparison, so keys that differ only in case are
        /// stored as separate devices.
        /// </summary>
        private ConcurrentDictionary<string, IEvent> Events { get; } =
            new ConcurrentDictionary<string, IEvent>(StringComparer.Ordinal);

        private IEnumerable<IDisposable> Subscriptions { get; }

        public IEnumerable<IEvent> GetEvents()
        {
            return Events.Values;
        }

        public void Dispose()
        {
            Subscriptions.ForEach(s => s.Dispose());
        }

        private void OnEventUpdate(IEvent e)
        {
            if (e.IsArmDisarm && !e.IsTestMonitored)
            {
                // Yields null when the device has no stored event yet.
                var current = Events.GetValueOrDefault(e.Device.Key);

                // && binds tighter than ||, so the entry is written when there is none yet, when
                // the new event is reliable, not deleted and offnormal, or when the stored one is
                // unreliable. For example, a reliable but normal event for a device whose stored
                // event is reliable leaves the entry unchanged.
                if (current == null || e.IsReliable && !e.IsDeleted && e.IsOffnormal || !current.IsReliable)
                {
                    Events.AddOrReplace(e.Device.Key, ToOffnormalEvent(e));
                }

                // Raised for every arm/disarm event that is not test-monitored, even when the
                // stored entry was kept.
                Updated?.Invoke(this, EventArgs.Empty);
            }
        }

        private void OnEventMonitoringUpdate(EventMonitoringUpdateEvent e)
        {
            // The cast to Event holds because ToOffnormalEvent creates every stored value. A null
            // monitoring profile marks every stored event as monitored.
            foreach (var occurrence in Events.Values)
            {
                ((Event)occurrence).IsMonitored = e.MonitoringProfile?.IsIncluded(occurrence.StatusId, occurrence.Network.Address, occurrence.Node.Address) ?? true;
            }

            Updated?.Invoke(this, EventArgs.Empty);
        }

        private static IEvent ToOffnormalEvent(IEvent e)
        {
            // The copy always counts as offnormal and reliable, and its StatusClass takes the
            // offnormal status class of the source event.
            return new Event((Device)e.Device, e.StatusId)
                       {
                           Gateway = e.Gateway,
                           SequenceNumber = e.SequenceNumber,
                           Time = e.Time,
                           ReceivedTime = e.ReceivedTime,
                           OffnormalStatusClass = e.OffnormalStatusClass,
                           Status = e.Status,
                           StatusClass = e.OffnormalStatusClass,
                           IsOffnormal = true,
                           CardNumber = e.CardNumber,
                           CardFacilityCode = e.CardFacilityCode,
                           EventDescription = e.EventDescription,
                           DeviceDescription = e.DeviceDescription,
                           ActionDescription = e.ActionDescription,
                           IsReliable = true,
                           IsMonitored = e.IsMonitored,
                           IsArmDisarm = true,
                           StateId = 255,
                           CardTime = e.CardTime
                       };
        }

        public IEnumerator<IEvent> GetEnumerator()
        {
            return Events.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        void IEventListEventSource.Attach()
        {
        }

        void IEventListEventSource.Detach()
        {
        }
    }
}
