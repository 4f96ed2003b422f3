// Stand-in for Prism's EventBase: the subscriber list that PubSubEvent and PubSubEvent<T> share.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prism.Events
{
    /// <summary>
    /// Keeps the subscribed actions. Unlike Prism, it holds them strongly, so a subscriber stays
    /// alive until it unsubscribes.
    /// </summary>
    public abstract class EventBase
    {
        private readonly List<Delegate> subscribers = new List<Delegate>();

        protected void InternalSubscribe(Delegate action)
        {
            lock (subscribers)
                subscribers.Add(action ?? throw new ArgumentNullException(nameof(action)));
        }

        /// <summary>
        /// Removes one subscription equal to the action (same target and method).
        /// </summary>
        protected void InternalUnsubscribe(Delegate action)
        {
            lock (subscribers)
                subscribers.Remove(action);
        }

        /// <summary>
        /// A copy of the subscribers in the order subscribed, so that a handler may subscribe or
        /// unsubscribe while the event is published.
        /// </summary>
        protected T[] GetSubscribers<T>() where T : Delegate
        {
            lock (subscribers)
                return subscribers.OfType<T>().ToArray();
        }
    }
}
