/*
 * Adds Clear and two observable streams to the reporter: one publishes whole AdviseEvents updates
 * and the other publishes each AdviseEvent as it is received.
 */
using System;

namespace Matrix.Workstation.AdviseEvents
{
    internal interface IAdviseEventsRepository : IAdviseEventReporter
    {
        void Clear();

        IObservable<AdviseEvents> Updated { get; }

        IObservable<AdviseEvent> EventReceived { get; }
    }
}
