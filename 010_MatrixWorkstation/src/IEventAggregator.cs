/*
 * Publishes events of any type and exposes each event type as an observable stream.
 */
using System;

namespace Matrix.Workstation
{
    public interface IEventAggregator
    {
        void Publish<TEvent>(TEvent sampleEvent);
        IObservable<TEvent> GetEvent<TEvent>();
    }
 }
