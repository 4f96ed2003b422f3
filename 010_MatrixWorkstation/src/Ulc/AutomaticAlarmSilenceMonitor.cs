/*
 * Tracks whether any event is active for one fixed zone-on device address, exposing the result as
 * HasAutoSilencedEvents and raising HasAutoSilencedEventsChanged when it flips. It subscribes to
 * event updates on construction and unsubscribes on Dispose. A set of event keys keeps repeated
 * updates for one event from being counted twice.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using Matrix.Common;
using Matrix.Common.Db;

namespace Matrix.Workstation.Ulc
{
    internal sealed class AutomaticAlarmSilenceMonitor : IDisposable
    {
        public AutomaticAlarmSilenceMonitor(IEventAggregator eventAggregator)
        {
            EventAggregator = eventAggregator;

            EventSubscription = EventAggregator.GetEvent<EventUpdateEvent>().Select(e => e.Event).Subscribe(OnEventUpdate);
        }

        public event EventHandler HasAutoSilencedEventsChanged;

        private IEventAggregator EventAggregator { get; }
        /// <summary>
        /// Keys are compared ordinally, and every change to the set is made under a lock on it.
        /// </summary>
        private HashSet<string> AutoSilencedEvents { get; } = new HashSet<string>(StringComparer.Ordinal);
        public bool HasAutoSilencedEvents { get; private set; }
        private IDisposable EventSubscription { get; }

        public void Dispose()
        {
            DisableMonitoring();
        }

        private void DisableMonitoring()
        {
            EventSubscription.Dispose();
        }

        private void OnEventUpdate(IEvent e)
        {
            bool hadAutoSilencedEvents = false;
            if (e.StatusId == Status.ZoneOn && e.Device.Address == "F-Zn0040")
            {
                lock (AutoSilencedEvents)
                {
                    // An event counts as active when it is not deleted, is offnormal and is
                    // reliable. Removing a key raises the change only when the last key goes
                    // (count 1 to 0), and adding only when the first arrives (0 to 1). For
                    // example, a second active event takes the count from 1 to 2 and raises
                    // nothing.
                    if ((e.IsDeleted || !e.IsOffnormal || !e.IsReliable) && AutoSilencedEvents.Contains(e.Key))
                    {
                        AutoSilencedEvents.Remove(e.Key);
                        hadAutoSilencedEvents = AutoSilencedEvents.Count == 0;
                    }
                    else if (!e.IsDeleted && e.IsOffnormal && e.IsReliable && !AutoSilencedEvents.Contains(e.Key))
                    {
                        AutoSilencedEvents.Add(e.Key);
                        hadAutoSilencedEvents = AutoSilencedEvents.Count == 1;
                    }

                    HasAutoSilencedEvents = AutoSilencedEvents.Count > 0;
                }
            }

            // Raised after the lock is released, so handlers do not run while it is held.
            if (hadAutoSilencedEvents)
                HasAutoSilencedEventsChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
