/*
 * Gives one subject per event type, created on first use by either GetEvent or Publish.
 * UserChangedEvent gets a subject that holds the latest value and starts with the default value.
 * Every other type gets a subject that queues published values until the application reports it is
 * loaded.
 */
namespace Matrix.Workstation
{
    using System;
    using System.Collections.Concurrent;
    using System.Reactive.Subjects;
    using Users;

    /// <summary>
    /// An Rx Subject based event aggregator
    /// </summary>
    public sealed class EventAggregator : IEventAggregator
    {
        private ConcurrentDictionary<Type, object> Subjects { get; } = new ConcurrentDictionary<Type, object>();

        public IObservable<TEvent> GetEvent<TEvent>()
        {
            return (ISubject<TEvent>)Subjects.GetOrAdd(typeof(TEvent), t => GetSubject<TEvent>());
        }

        public void Publish<TEvent>(TEvent sampleEvent)
        {
            Subjects.GetOrAdd(typeof(TEvent), t => GetSubject<TEvent>());
            // After GetOrAdd the entry is present, so the lookup finds the subject and the event
            // is pushed to it.
            if (Subjects.TryGetValue(typeof(TEvent), out var subject))
            {
                ((ISubject<TEvent>)subject).OnNext(sampleEvent);
            }
        }

        private static ISubject<T> GetSubject<T>()
        {
            if (typeof(T) == typeof(UserChangedEvent))
            {
                return new AppLoadBehaviorSubject<T>(default(T));
            }

            return new AppLoadSubject<T>();
        }
    }
}
