// Stand-in for Prism's PubSubEvent (no payload): the members that the suite calls.
using System;

namespace Prism.Events
{
    /// <summary>
    /// An event without payload; Publish calls the subscribers in order, on the publishing thread.
    /// </summary>
    public class PubSubEvent : EventBase
    {
        public void Subscribe(Action action)
        {
            InternalSubscribe(action);
        }

        public void Unsubscribe(Action action)
        {
            InternalUnsubscribe(action);
        }

        public void Publish()
        {
            foreach (var action in GetSubscribers<Action>())
                action();
        }
    }
}
