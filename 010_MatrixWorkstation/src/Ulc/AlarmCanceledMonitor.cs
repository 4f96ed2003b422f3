/*
 * Tracks whether any event is active for one fixed zone-on device address, exposing the result as
 * HasAlarmCanceled and raising HasAlarmCanceledChanged when it flips. It subscribes to event
 * updates on construction and unsubscribes on Dispose. Active event keys are kept in a set, so
 * repeated updates for the same key are not counted twice.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using Matrix.Common;
using Matrix.Common.Db;

namespace Matrix.Workstation.Ulc
{
    internal sealed class AlarmCanceledMonitor : IDisposable
    {
        public AlarmCanceledMonitor(IEventAggregator eventAggregator)
        {
            EventAggregator = eventAggregator;

            EventSubscription = EventAggregator.GetEvent<EventUpdateEvent>().Select(e => e.Event).Subscribe(OnEventUpdate);
        }

        public event EventHandler HasAlarmCanceledChanged;

        private IEventAggregator EventAggregator { get; }
        /// <summary>
        /// Keys are compared ordinally, and every change to the set is made under a lock on it.
        /// </summary>
        private HashSet<string> AlarmCanceledEvents { get; } = new HashSet<string>(StringComparer.Ordinal);
        private IDisposable EventSubscription { get; }
        public bool HasAlarmCanceled { get; private set; }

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
            bool hadAlarmCanceled = false;
            if (e.StatusId == Status.ZoneOn && e.Device.Address == "F-Zn0039")
            {
                lock (AlarmCanceledEvents)
                {
                    // An event counts as active when it is not deleted, is offnormal and is
                    // reliable. Removing a key raises the change only when the last key goes
                    // (count 1 to 0), and adding only when the first arrives (0 to 1). Updates
                    // that leave the count on the same side of zero raise nothing.
                    if ((e.IsDeleted || !e.IsOffnormal || !e.IsReliable) && AlarmCanceledEvents.Contains(e.Key))
                    {
                        AlarmCanceledEvents.Remove(e.Key);
                        hadAlarmCanceled = AlarmCanceledEvents.Count == 0;
                    }
                    else if (!e.IsDeleted && e.IsOffnormal && e.IsReliable && !AlarmCanceledEvents.Contains(e.Key))
                    {
                        AlarmCanceledEvents.Add(e.Key);
                        hadAlarmCanceled = AlarmCanceledEvents.Count == 1;
                    }

                    HasAlarmCanceled = AlarmCanceledEvents.Count > 0;
                }
            }

            // Raised after the lock is released, so handlers do not run while it is held.
            if (hadAlarmCanceled)
                HasAlarmCanceledChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
