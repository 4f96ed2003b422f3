/*
 * Keeps the events that belong to the main event list, keyed by event key and valued with an
 * EventPriorityComparer, and turns aggregator events into Add/Remove notifications for the
 * acknowledged and unacknowledged lists. A single event update changes the map in place. A
 * monitoring update rebuilds the map and replays its events as Adds after a Load notification.
 * Both paths publish a HighestPriorityEventUpdateEvent. Node, device and label format changes are
 * only relayed through this class's own events. Access to the map is guarded by locking on the map
 * itself.
 */
namespace Matrix.Workstation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reactive.Linq;
    using System.Windows;
    using Matrix.Common;

    internal sealed class MainEventListService : IDisposable
    {
        public enum Action { Add = 0, Remove }

        public enum ListType { Unacknowledged = 0, Acknowledged }

        public MainEventListService(IEventAggregator eventAggregator, WorkstationData workstationData) {
            this.EventAggregator = eventAggregator;
            this.WorkstationData = workstationData;
            this.WorkstationData.DeviceLabelFormatChanged
                += (_, __) => this.DeviceDescriptionFormatChanged?.Invoke(this, EventArgs.Empty);

            this.Subscriptions = new List<IDisposable>
            {
                this.EventAggregator.GetEvent<EventUpdateEvent>().Select(e => e.Event).Subscribe(this.OnEventUpdate),
                this.EventAggregator.GetEvent<NodeUpdateEvent>().Select(e => e.Node).Subscribe(this.OnNodeUpdate),
                this.EventAggregator.GetEvent<DeviceUpdateEvent>().Subscribe(this.OnDeviceUpdate),
                this.EventAggregator.GetEvent<EventMonitoringUpdateEvent>().SubscribeUi(this.OnEventMonitoringUpdate)
            };

            // The lookups below take the first matching value as the highest priority, so they
            // rely on Values coming out in EventPriorityComparer order.
            this.MonitoredEventMap = new ValueSortedDictionary<string, IEvent>(
                StringComparer.Ordinal, new EventPriorityComparer());
        }

        public event EventHandler Load;

        public event EventHandler DeviceDescriptionFormatChanged;

        public event EventHandler<MainEventListUpdateEventArgs> Update;

        public event EventHandler<INode> NodeUpdate;

        public event EventHandler<IDevice> DeviceUpdate;

        private IEventAggregator EventAggregator { get; }

        private ValueSortedDictionary<string, IEvent> MonitoredEventMap { get; }

        public WorkstationData WorkstationData { get; }

        private IEnumerable<IDisposable> Subscriptions { get; }

        /// <summary>
        /// Returns a list copied under the lock, so callers can enumerate it without holding the
        /// lock while updates change the map.
        /// </summary>
        public IEnumerable<IEvent> MonitoredEvents {
            get {
                ICollection<IEvent> copy;
                lock(this.MonitoredEventMap) copy = this.MonitoredEventMap.Values.ToList();

                return copy;
            }
        }

        /// <summary>
        /// Unlike the search in OnEventUpdate, this has no fallback to acknowledged events; it
        /// returns null when every event is acknowledged or the map is empty.
        /// </summary>
        public IEvent HighestPriorityUnacknowledgedEvent {
            get {
                lock(this.MonitoredEventMap)
                    return this.MonitoredEventMap.Values.FirstOrDefault(e => !e.IsClientAcknowledged);
            }
        }

        public void Dispose() => this.Subscriptions.ForEach(s => s.Dispose());

        private void OnUpdate(MainEventListUpdateEventArgs args) => this.Update?.Invoke(this, args);

        private void OnDeviceUpdate(DeviceUpdateEvent e) => this.DeviceUpdate?.Invoke(this, e.Device);

        private void OnNodeUpdate(INode node) => this.NodeUpdate?.Invoke(this, node);

        private void OnEventUpdate(IEvent e) {
            IEvent oldHighestPriorityUnacknowledgedEvent, newHighestPriorityUnacknowledgedEvent;
            MainEventListUpdateEventArgs removeEvent = null, addEvent = null;

            lock(this.MonitoredEventMap) {
                // Events outside the main list return here without touching the map, so an
                // existing entry under the same key stays as it was.
                if(!e.IsInMainEventList)
                    return;

                // The top is the first unacknowledged event, or else the first acknowledged one,
                // or null when the map is empty.
                oldHighestPriorityUnacknowledgedEvent =
                    this.MonitoredEventMap.Values.FirstOrDefault(ee => !ee.IsClientAcknowledged)
                    ?? this.MonitoredEventMap.Values.FirstOrDefault(ee => ee.IsClientAcknowledged);

                // An existing entry is removed and, unless the event is deleted, re-added. For
                // example, acknowledging an unacknowledged event K gives a Remove for the
                // Unacknowledged list and then an Add for the Acknowledged list. A deleted K gives
                // only the Remove.
                if(this.MonitoredEventMap.TryGetValue(e.Key, out IEvent oldEvent)) {
                    var oldListType = oldEvent.IsClientAcknowledged ? ListType.Acknowledged : ListType.Unacknowledged;
                    removeEvent = new MainEventListUpdateEventArgs(oldEvent, Action.Remove, oldListType);
                    this.MonitoredEventMap.Remove(e.Key);
                }

                if(!e.IsDeleted) {
                    var newListType = e.IsClientAcknowledged ? ListType.Acknowledged : ListType.Unacknowledged;
                    addEvent = new MainEventListUpdateEventArgs(e, Action.Add, newListType);
                    this.MonitoredEventMap.Add(e.Key, e);
                }

                newHighestPriorityUnacknowledgedEvent =
                    this.MonitoredEventMap.Values.FirstOrDefault(ee => !ee.IsClientAcknowledged)
                    ?? this.MonitoredEventMap.Values.FirstOrDefault(ee => ee.IsClientAcknowledged);
            }

            // True when the updated event is itself now the top. Example: the map holds
            // unacknowledged A, and a new unacknowledged B sorts ahead of A, so the top changes
            // from A to B and this is true.
            var tryFocusNewEvent = Object.ReferenceEquals(newHighestPriorityUnacknowledgedEvent, e);

            // Notifications are raised after the lock is released, so subscriber code never runs
            // while the map is locked; Remove goes first so listeners see the event leave its old
            // list.
            if(removeEvent != null)
                this.OnUpdate(removeEvent);

            if(addEvent != null)
                this.OnUpdate(addEvent);

            // The top is compared by reference, so replacing the top entry with a new object under
            // the same key still publishes.
            if(!Object.ReferenceEquals(newHighestPriorityUnacknowledgedEvent, oldHighestPriorityUnacknowledgedEvent))
                this.EventAggregator.Publish(
                    new HighestPriorityEventUpdateEvent(newHighestPriorityUnacknowledgedEvent, tryFocusNewEvent));
        }

        private void OnEventMonitoringUpdate(EventMonitoringUpdateEvent args) {
            var updates = new List<MainEventListUpdateEventArgs>();
            IEvent newHighestPriorityUnacknowledgedEvent;
            
            lock(this.MonitoredEventMap) {
                // Rebuilds the map from scratch and skips deleted events and events outside the
                // main list; no Remove notifications are built.
                this.MonitoredEventMap.Clear();

                // Don't publish separate updates for each event while the user
                // is logging change monitoring profiles to decrease CPU impact.
                foreach(IEvent e in args.Events.Where(ee => ee.IsInMainEventList && !ee.IsDeleted)) {
                    var listType = e.IsClientAcknowledged ? ListType.Acknowledged : ListType.Unacknowledged;
                    updates.Add(new MainEventListUpdateEventArgs(e, Action.Add, listType));
                    this.MonitoredEventMap.Add(e.Key, e);
                }
                
                newHighestPriorityUnacknowledgedEvent =
                    this.MonitoredEventMap.Values.FirstOrDefault(ee => !ee.IsClientAcknowledged);
            }

            // We don't know on which thread this method will run and we eeds to make sure that the event collection
            //  on the UI is not being cleared while enumerating.  Use an idle invoke to make sure that this won't
            //  run until after the clear refresh has executed.
            Application.Current.InvokeUiIdle(() => {
                this.Load?.Invoke(this, EventArgs.Empty);
                updates.ForEach(this.OnUpdate);
            });

            // Published on every monitoring update with the flag set to false, whether or not the
            // top changed, and it may carry null.
            this.EventAggregator.Publish(
                new HighestPriorityEventUpdateEvent(newHighestPriorityUnacknowledgedEvent, false));
        }
    }
}
