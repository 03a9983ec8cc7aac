// Stand-in for Prism.Events: the event aggregator (one event object per type) and PubSubEvent with
// and without payload. Subscribers are held strongly and called on the publishing thread.
using System;
using System.Collections.Generic;

namespace Prism.Events
{
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    public class EventAggregator : IEventAggregator
    {
        readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out EventBase existing))
                {
                    existing = new TEventType();
                    _events[typeof(TEventType)] = existing;
                }

                return (TEventType)existing;
            }
        }
    }

    public abstract class EventBase
    {
        readonly List<Delegate> _subscriptions = new List<Delegate>();

        protected void InternalSubscribe(Delegate action)
        {
            lock (_subscriptions)
            {
                _subscriptions.Add(action ?? throw new ArgumentNullException(nameof(action)));
            }
        }

        /// <summary>Removes the first subscription equal to the delegate (same target and method).</summary>
        protected void InternalUnsubscribe(Delegate action)
        {
            lock (_subscriptions)
            {
                _subscriptions.Remove(action);
            }
        }

        /// <summary>Calls a snapshot of the subscribers, so a handler may subscribe or unsubscribe.</summary>
        protected void InternalPublish(Action<Delegate> invoke)
        {
            Delegate[] snapshot;
            lock (_subscriptions)
            {
                snapshot = _subscriptions.ToArray();
            }

            foreach (Delegate subscription in snapshot)
            {
                invoke(subscription);
            }
        }
    }

    public class PubSubEvent : EventBase
    {
        /// <summary>
        /// Prism's Subscribe returns a SubscriptionToken and has overloads for ThreadOption, weak
        /// references and filters; this one returns nothing and takes only the delegate, so
        /// Unsubscribe needs that same delegate.
        /// </summary>
        public void Subscribe(Action action)
        {
            InternalSubscribe(action);
        }

        public void Unsubscribe(Action subscriber)
        {
            InternalUnsubscribe(subscriber);
        }

        public void Publish()
        {
            InternalPublish(d => ((Action)d)());
        }
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        /// <summary>
        /// The payload event likewise gives no token and has no thread or filter overloads.
        /// </summary>
        public void Subscribe(Action<TPayload> action)
        {
            InternalSubscribe(action);
        }

        public void Unsubscribe(Action<TPayload> subscriber)
        {
            InternalUnsubscribe(subscriber);
        }

        public void Publish(TPayload payload)
        {
            InternalPublish(d => ((Action<TPayload>)d)(payload));
        }
    }
}
