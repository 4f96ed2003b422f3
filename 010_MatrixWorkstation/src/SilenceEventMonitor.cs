/*
 * Keeps the set of main-list silence events that are currently off-normal and not deleted, keyed
 * by event key. Single event updates add or remove one entry and report just that event. A
 * monitoring update rebuilds the whole set on the UI thread and reports all entries. Disposing
 * ends both subscriptions.
 */
using Matrix.Common;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;

namespace Matrix.Workstation
{
	#region Non-Shared Members

	internal sealed class SilenceEventMonitor : IDisposable
	{
		public SilenceEventMonitor(IEventAggregator eventAggregator)
		{
			EventAggregator = eventAggregator;
			Subscriptions = new List<IDisposable>
			{
				EventAggregator.GetEvent<EventUpdateEvent>()
					.Select(e => e.Event)
					.Subscribe(OnEventUpdate),

				EventAggregator.GetEvent<EventMonitoringUpdateEvent>()
					.SubscribeUi(OnEventMonitoringUpdate),
			};
		}

		#region Non-Public Members


		/// <summary>
		/// A concurrent dictionary is used because single updates are not marshalled to the UI
		/// thread, while the full rebuild is.
		/// </summary>
		private ConcurrentDictionary<string, IEvent> SilencedEvents { get; } =
				new ConcurrentDictionary<string, IEvent>(StringComparer.Ordinal);

		public event EventHandler<IEnumerable<IEvent>> SilencedEventsChanged;

		private IEventAggregator EventAggregator { get; }

		public bool HasSilencedEvents => SilencedEvents.Count > 0;

		public IEnumerable<IEvent> SilencedNodeEvents => SilencedEvents.Values;

		private IEnumerable<IDisposable> Subscriptions { get; }

		/// <inheritdoc />
		public void Dispose()
		{
			Subscriptions.ForEach(s => s.Dispose());
		}

		private void OnEventUpdate(
			IEvent e)
		{
			if (!e.IsInMainEventList)
			{
				return;
			}

			if (!e.IsSilence)
			{
				return;
			}

			// Removal reports the change only if the key was present, so repeated normal updates
			// stay silent.
			if (e.IsDeleted || !e.IsOffnormal)
			{
				if (SilencedEvents.ContainsKey(e.Key))
				{
					SilencedEvents.TryRemove(e.Key, out _);
					SilencedEventsChanged?.Invoke(this, new[] { e });
				}
			} 
			else
			{
				// An already-tracked key keeps its first stored instance; later off-normal updates
				// neither replace it nor raise the event.
				if (!e.IsDeleted && e.IsOffnormal && !SilencedEvents.ContainsKey(e.Key))
				{
					SilencedEvents.TryAdd(e.Key, e);
					SilencedEventsChanged?.Invoke(this, new[] { e });
				}
			}
		}

		private void OnEventMonitoringUpdate(
			EventMonitoringUpdateEvent arg)
		{
			// The set is cleared and refilled from the full event list, so entries absent from it
			// are dropped.
			SilencedEvents.Clear();
			var newEvents = arg.Events.Where(ee => ee.IsInMainEventList && ee.IsSilence && ee.IsOffnormal && !ee.IsDeleted);
			foreach (var ne in newEvents)
				SilencedEvents.TryAdd(ne.Key, ne);

			SilencedEventsChanged?.Invoke(this, SilencedNodeEvents);
		}
		#endregion
	}

	#endregion
}
