/*
 * Keeps, for each status class, the offnormal monitored events that belong to it. The constructor
 * maps each visible status class except id 0 to a StatusClass holder. It then subscribes to single
 * event updates, to full event-monitoring snapshots through SubscribeUi, and to advise-event
 * changes. Each handler updates the matching holder's events or count and raises Update so
 * listeners can refresh. Dispose ends all three subscriptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Matrix.Common;

using Matrix.Workstation.AdviseEvents;

namespace Matrix.Workstation.StatusClasses
{
    internal sealed class StatusClassMonitor : IStatusClassMonitor
    {
        public event EventHandler<StatusClass> Update;

        public StatusClassMonitor(IMatrixDataCache matrixDataCache,
            IEventAggregator eventAggregator,
            IAdviseEventsRepository adviseEventAccessor)
        {
            MatrixDataCache = matrixDataCache;
            EventAggregator = eventAggregator;
            AdviseEventsRepository = adviseEventAccessor;
            // Keyed by status class id. Events whose class is not in this map are ignored by every
            // handler.
            StatusClassMap = MatrixDataCache.VisibleStatusClasses
                                            .Where(sc => sc.Id != 0)
                                            .Select(sc => new StatusClass(sc))
                                            .ToDictionary(sc => sc.Id);

            Subscriptions = new List<IDisposable>
            {
                EventAggregator.GetEvent<EventUpdateEvent>()
                               .Select(e => e.Event)
                               .Subscribe(OnEventUpdate),
                EventAggregator.GetEvent<EventMonitoringUpdateEvent>().SubscribeUi(OnEventMonitoringUpdate),
                AdviseEventsRepository.Updated.Subscribe(OnAdviseEventsUpdate)
            };
        }

        private IMatrixDataCache MatrixDataCache { get; }
        private IEventAggregator EventAggregator { get; }
        private IAdviseEventsRepository AdviseEventsRepository { get; }
        private IEnumerable<IDisposable> Subscriptions { get; }
        private Dictionary<int, StatusClass> StatusClassMap { get; }

        public void Dispose()
        {
            Subscriptions.ForEach(s => s.Dispose());
        }

        public IEnumerator<StatusClass> GetEnumerator()
        {
            return StatusClassMap.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private void OnEventUpdate(IEvent e)
        {
            // Advise, walk-test, test-monitored, unmonitored and internal-status events never
            // count toward a status class.
            if (!e.IsMonitored || e.IsAdvise || e.IsWalkTest ||
                e.StatusId.In(Matrix.Common.Db.Status.InternalStatuses) || e.IsTestMonitored)
            {
                return;
            }

            // The event's offnormal class is first redirected by GetStatusClassForList, so an
            // event in a hidden class is counted under the trouble class.
            var statusClass = StatusClassMap.GetValueOrDefault(MatrixDataCache.GetStatusClassForList(e.OffnormalStatusClass).Id);
            if (statusClass != null)
            {
                // Removing by key first turns every update into replace or delete. An event that
                // is still offnormal is added back, while a deleted or normal one just disappears.
                // Update fires only when the dictionary actually changed.
                var removed = statusClass.Events.Remove(e.Key);
                var added = !e.IsDeleted && e.IsOffnormal;
                if (added)
                {
                    statusClass.Events.Add(e.Key, e);
                }

                if (added || removed)
                {
                    Update?.Invoke(this, statusClass);
                }
            }
        }

        private void OnAdviseEventsUpdate(IReadOnlyCollection<AdviseEvent> adviseEvents)
        {
            // The advise panel's count comes from the size of the advise collection, not from
            // Events.
            var statusClass = StatusClassMap.GetValueOrDefault((int)StatusClassId.AdvisePanel);
            if (statusClass != null)
            {
                statusClass.EventCount = adviseEvents.Count;
                Update?.Invoke(this, statusClass);
            }
        }

        private void OnEventMonitoringUpdate(EventMonitoringUpdateEvent arg)
        {
            // A snapshot replaces all state. Every class is emptied, then refilled with the events
            // that pass the same filter as OnEventUpdate plus the offnormal check. Update is
            // raised for every class, even an unchanged one. Dictionary.Add throws if the snapshot
            // holds two events with the same key.
            StatusClassMap.Values.ForEach(statusClass =>
            {
                statusClass.Events.Clear();
            });

            foreach (var @event in arg.Events.Where(ee => ee.IsMonitored && !ee.IsAdvise && !ee.IsWalkTest && ee.IsOffnormal && !ee.IsTestMonitored &&
                                                          !ee.StatusId.In(Matrix.Common.Db.Status.InternalStatuses)))
            {
                var statusClass = StatusClassMap.GetValueOrDefault(MatrixDataCache.GetStatusClassForList(@event.OffnormalStatusClass).Id);
                statusClass?.Events.Add(@event.Key, @event);

            }

            foreach (var statusClass in StatusClassMap.Values)
            {
                Update?.Invoke(this, statusClass);
            }
        }

        public sealed class StatusClass
        {
            /// <summary>
            /// Offnormal events of this class, keyed by event key with ordinal comparison.
            /// </summary>
            public Dictionary<string, IEvent> Events { get; } = new Dictionary<string, IEvent>(StringComparer.Ordinal);

            public StatusClass(Matrix.Workstation.StatusClass model)
            {
                Id = model.Id;
                EnglishName = model.EnglishName;
                Name = model.Name;
                Color = model.Color;
            }

            public int Id { get; }
            public string Name { get; }
            public string EnglishName { get; }
            public int Color { get; }

            public int EventCount
            {
                // Events take precedence over the stored count. With 2 events it returns 2; with
                // none it returns the last value set (for example 5 from the advise handler), or 0
                // if nothing was ever set.
                get => Events.Count > 0 ? Events.Count : _eventCount ?? 0;
                set => _eventCount = value;
            }

            /// <summary>
            /// True when any held event is not acknowledged by this client and appears in the main
            /// event list.
            /// </summary>
            public bool HasUnacknowledgedEvents => Events.Values.Any(e => !e.IsClientAcknowledged && e.IsInMainEventList);

            private int? _eventCount;
        }
    }

    internal static class MatrixDataCacheExtensions
    {
        /// <summary>
        /// The advise panel and last screen classes are returned as they are. Any other class that
        /// is not visible maps to the MstStyleTrouble class, and a visible class maps to itself.
        /// </summary>
        public static StatusClass GetStatusClassForList(this IMatrixDataCache source, StatusClass statusClass)
        {
            return statusClass.Id.In((int)StatusClassId.AdvisePanel, (int)StatusClassId.LastScreen) ? statusClass :
                !statusClass.IsVisible ? source.GetStatusClass((int)StatusClassId.MstStyleTrouble) : statusClass;
        }
    }
}
