/*
 * Stores advise events in the shared cache and publishes them in two ways. EventReceived emits
 * each added event, and Updated emits a snapshot of the whole cache after every Add or Clear,
 * starting from an empty snapshot. Both mutating methods lock on the snapshot subject, so a cache
 * change and the snapshot that follows it are not interleaved with another Add or Clear.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace Matrix.Workstation.AdviseEvents
{
    internal sealed class AdviseEventsRepository : IAdviseEventsRepository, IAdviseEventReporter
    {
        private readonly ISubject<AdviseEvents> _events = new AppLoadBehaviorSubject<AdviseEvents>(AdviseEvents.Empty);

        private readonly ISubject<AdviseEvent> _event = new AppLoadSubject<AdviseEvent>();

        public AdviseEventsRepository(
            AdviseEventCache adviseEventCache)
        {
            AdviseEventCache = adviseEventCache;
        }

        private AdviseEventCache AdviseEventCache { get; }

        public IObservable<AdviseEvents> Updated => _events.AsObservable();

        public IObservable<AdviseEvent> EventReceived => _event.AsObservable();

        public void Add(AdviseEvent adviseEvent)
        {
            lock (_events)
            {
                AdviseEventCache.Add(adviseEvent);
                _event.OnNext(adviseEvent);
                _events.OnNext(new AdviseEvents(AdviseEventCache));
            }
        }

        public void Clear()
        {
            lock (_events)
            {
                // Clear emits no EventReceived notification, only the empty snapshot.
                AdviseEventCache.Clear();
                _events.OnNext(new AdviseEvents(AdviseEventCache));
            }
        }
    }
}
