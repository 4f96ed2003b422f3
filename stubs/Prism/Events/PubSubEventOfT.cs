// Stand-in for Prism's PubSubEvent<TPayload>: the members that the suite calls.
using System;

namespace Prism.Events
{
    /// <summary>
    /// An event with a payload; Publish calls the subscribers in order, on the publishing thread.
    /// </summary>
    public class PubSubEvent<TPayload> : EventBase
    {
        public void Subscribe(Action<TPayload> action)
        {
            InternalSubscribe(action);
        }

        public void Unsubscribe(Action<TPayload> action)
        {
            InternalUnsubscribe(action);
        }

        public void Publish(TPayload payload)
        {
            foreach (var action in GetSubscribers<Action<TPayload>>())
                action(payload);
        }
    }
}
