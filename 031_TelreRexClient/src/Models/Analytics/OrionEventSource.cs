/*
 * Turns the dispatcher's show-camera notifications into ShowCameraOrionEvent events for
 * subscribers that asked for them. Each Subscribe call wraps the configurations in a subscription
 * that is kept in a locked list and removes itself from that list when disposed. When the
 * dispatcher reports a marker, the matching subscriptions are picked under the lock and raised
 * outside it. Disposing the source unhooks the dispatcher and every subscription's Disposed
 * handler, then empties the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;

namespace TelreRex.Client.Models.Analytics
{
    // ReSharper disable once ClassNeverInstantiated.Global
    internal class OrionEventSource : IEventSource
    {
        private class Subscription : ManualEventSubscription
        {
            private readonly IReadOnlyList<SubscriptionConfiguration> _config;

            public Subscription(IReadOnlyList<SubscriptionConfiguration> config)
            {
                _config = config;
            }

            /// <summary>
            /// True when any configuration names this exact source and lists the event type, so a
            /// subscription with several matching configurations still receives one event.
            /// </summary>
            public bool Contains(Marker marker, Type eventType)
            {
                return _config.Any(cfg => cfg.Source == marker && cfg.EventTypes.Contains(eventType));
            }
        }

        private readonly IOrionEventsDispatcher _orionEventsDispatcher;
        private readonly List<Subscription> _subscriptions = new List<Subscription>();
        private readonly object _locker = new object();

        public OrionEventSource(IOrionEventsDispatcher orionEventsDispatcher)
        {
            _orionEventsDispatcher = orionEventsDispatcher ?? throw new ArgumentNullException(nameof(orionEventsDispatcher));
            _orionEventsDispatcher.ShowCamera += OnShowCamera;
        }

        public void Dispose()
        {
            _orionEventsDispatcher.ShowCamera -= OnShowCamera;
            lock (_locker)
            {
                // Handlers are detached so subscriptions disposed afterwards do not call back into
                // this source; the subscriptions themselves are not disposed here.
                foreach (var subscription in _subscriptions)
                {
                    subscription.Disposed -= SubscribeOnDisposed;
                }
                _subscriptions.Clear();
            }
        }

        public IEventSubscription Subscribe(IReadOnlyList<SubscriptionConfiguration> configurations)
        {
            var subscription = new Subscription(configurations);
            // The handler is attached before the subscription is added to the list.
            subscription.Disposed += SubscribeOnDisposed;
            lock (_locker)
            {
                _subscriptions.Add(subscription);
            }
            return subscription;
        }

        private void SubscribeOnDisposed(object sender, EventArgs e)
        {
            lock (_locker)
            {
                // Only Subscription instances are given this handler, so the cast matches every
                // sender it receives.
                var subscription = (Subscription)sender;
                subscription.Disposed -= SubscribeOnDisposed;
                _subscriptions.Remove(subscription);
            }
        }

        private void OnShowCamera(Marker marker)
        {
            // Walks a copy of the list taken under _locker.
            List<Subscription> matching;
            lock (_locker)
            {
                matching = _subscriptions.Where(s => s.Contains(marker, typeof(ShowCameraOrionEvent))).ToList();
            }
            // Raising outside the lock lets a handler dispose its subscription, which locks and
            // edits the list, without deadlocking or changing the list being enumerated.
            foreach (var subscription in matching)
            {
                subscription.RaiseEvent(this, new ShowCameraOrionEvent(marker));
            }
        }
    }
}
