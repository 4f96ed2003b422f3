/*
 * Keeps an in-memory list of the live events that qualify for test monitoring and tells listeners
 * how each incoming update changed it. Updates arrive through the aggregator's EventUpdateEvent.
 * Events that pass the filter are added, replaced or removed by key, and EventUpdate is raised
 * with the matching action. The Clear methods remove all events or those of given nodes; each
 * removed event is cleared at the client controller with the restored message. A
 * TestMonitoringProfileUpdateEvent flagged as clear-all empties the list.
 */
namespace Matrix.Workstation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reactive.Linq;

    using Matrix.Common;
    using Matrix.Common.Db;
    using Matrix.Common.Interop.LdcSharedKernel;
    using Matrix.Workstation.Client;

    using Prism.Events;

    internal sealed class TestMonitoringService
    {
        public enum EventAction
        {
            ADD,
            UPDATE,
            REMOVE
        }

        public TestMonitoringService(IEventAggregator eventAggregator, IClientController clientController)
        {
            this.EventAggregator = eventAggregator;
            // Select takes each message's event before OnEventUpdate sees it.
            this.EventSubscription = eventAggregator.GetEvent<EventUpdateEvent>().Select(x => x.Event).Subscribe(this.OnEventUpdate);
            this.ClientController = clientController;
            this.ClearEventSubscription = eventAggregator.GetEvent<TestMonitoringProfileUpdateEvent>().Subscribe(this.OnClear);
        }

        public IEventAggregator EventAggregator
        {
            get;
            set;
        }

        public IDisposable EventSubscription
        {
            get;
            set;
        }

        public IDisposable ClearEventSubscription
        {
            get;
            set;
        }

        /// <summary>
        /// Changes to this list are made under a lock on the list itself.
        /// </summary>
        private List<IEvent> Events { get; } = new List<IEvent>();

        public IClientController ClientController { get; set; }

        public void Clear()
        {
            lock (this.Events)
            {
                // Client-side clears are sent before the local list is emptied, both under the
                // same lock.
                this.ClearClientEvents(this.Events);
                this.Events.Clear();
            }
        }

        public void Clear(int networkAddress, string nodeAddress)
        {
            // Matches both addresses; e.g. (3, "12") clears only events on network 3, node "12".
            Predicate<IEvent> eventsToClear = e => e.Network.Address.Equals(networkAddress) && e.Node.Address.Equals(nodeAddress);
            lock (this.Events)
            {
                // ToList takes the matches first, because RemoveAll then changes the list they
                // came from.
                this.ClearClientEvents(this.Events.Where(e => eventsToClear(e)).ToList());
                this.Events.RemoveAll(eventsToClear);
            }
        }

        public void ClearRemovedNodesEvents(List<string> testMonitoringNodes)
        {
            // An event is kept only if "network|node" is in the given list; e.g. with ["3|12"], an
            // event on network 3 node 12 stays and one on node 14 is cleared.
            Predicate<IEvent> eventsToClear = e => !testMonitoringNodes.Any(n => n == e.Network.Address + "|" + e.Node.Address);
            lock (this.Events)
            {
                this.ClearClientEvents(this.Events.Where(e => eventsToClear(e)).ToList());
                this.Events.RemoveAll(eventsToClear);
            }
        }

        private void ClearClientEvents(List<IEvent> events)
        {
            foreach (var evt in events)
            {
                // Every cleared event is sent with the node-trouble-restored message and false as
                // the last argument.
                string okMessage = MLStrings.NodeTroubleRestoredMessage;
                this.ClientController.ClearEvent(evt.Network.Address, evt.Node.Address, evt.Device.Address, evt.CardNumber, evt.CardFacilityCode, evt.StatusId, okMessage, false);
            }
        }

        private void OnClear(TestMonitoringProfileUpdateEvent e)
        {
            // Profile updates without the clear-all flag leave the list as it is.
            if (e.IsClearAll)
            {
                this.Clear();
            }
        }

        public void Dispose()
        {
            this.EventSubscription?.Dispose();
        }

        /// <summary>
        /// Returns the list itself, not a copy, so callers see later changes.
        /// </summary>
        public IEnumerable<IEvent> GetEvents()
        {
            return this.Events;
        }

        public event EventHandler<TestMonitoringEventArgs> EventUpdate;

        private void OnEventUpdate(IEvent e)
        {
            // A new HardwareKey is created for each update, so CanUseTestMonitoring is read again
            // for every event.
            var hardwareKey = new HardwareKey();
            // Only monitored, test-monitored events pass. Walk-test, background, advise and
            // internal-status events are dropped, and so is every event when the key disallows
            // test monitoring.
            if (!hardwareKey.CanUseTestMonitoring || !e.IsTestMonitored || !e.IsMonitored || e.IsWalkTest || e.IsBackground || e.IsAdvise || e.StatusId.In(Status.InternalStatuses))
            {
                return;
            }

            // A deleted event counts as no longer existing.
            bool exists = !e.IsDeleted;
            EventAction action;
            lock (this.Events)
            {
                var existingEvent = this.Events.FirstOrDefault(ev => ev.Key == e.Key);
                bool found = existingEvent != null;
                // Known and live replaces the event in place (UPDATE); known and deleted removes
                // it (REMOVE); unknown and live appends it (ADD); unknown and deleted returns
                // without raising anything.
                if (exists && found)
                {
                    this.Events[this.Events.IndexOf(existingEvent)] = e;
                    action = EventAction.UPDATE;
                }
                else if (found)
                {
                    this.Events.Remove(existingEvent);
                    action = EventAction.REMOVE;
                }
                else if (exists)
                {
                    this.Events.Add(e);
                    action = EventAction.ADD;
                }
                else
                {
                    return;
                }
            }

            // Raised after the lock is released, so handlers do not run while the list is locked.
            this.EventUpdate?.Invoke(this, new TestMonitoringEventArgs(e, action));
        }
    }

    /// <summary>
    /// Immutable pair of an event and the change it made to the service's list.
    /// </summary>
    internal sealed class TestMonitoringEventArgs
    {
        public TestMonitoringEventArgs(IEvent @event, TestMonitoringService.EventAction action)
        {
            this.Event = @event;
            this.Action = action;
        }

        public IEvent Event
        {
            get;
        }

        public TestMonitoringService.EventAction Action
        {
            get;
        }
    }
}
