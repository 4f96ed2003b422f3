using System;
using System.Collections.Concurrent;
using System.Reactive.Subjects;
using Matrix.Workstation;

namespace Matrix.Tests.Workstation
{
    // The Workstation's event aggregator as the tests hand it to the classes they build: one synchronized subject per event type.
    internal sealed class Aggregator : IEventAggregator
    {
        private readonly ConcurrentDictionary<Type, object> subjects = new ConcurrentDictionary<Type, object>();

        public IObservable<T> GetEvent<T>() => (ISubject<T>)subjects.GetOrAdd(typeof(T), t => Subject.Synchronize(new Subject<T>()));

        public void Publish<T>(T e) => ((ISubject<T>)GetEvent<T>()).OnNext(e);
    }
}
