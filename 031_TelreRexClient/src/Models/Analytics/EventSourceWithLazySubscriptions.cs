/*
 * Hands out placeholder subscriptions for marker-identified objects and attaches real
 * subscriptions to them when matching objects are in the collection. Subscribe registers one lazy
 * subscription per configuration, then scans the current collection. Collection-change
 * notifications run the same matching for newly added instances. Matching compares each instance's
 * marker with a configuration's source, calls the subclass's SubscribeBy with the configured event
 * types, and passes the result to SetTarget. Disposing a lazy subscription removes it from the
 * dictionary through its Disposed event.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using TelreRex.Client.SDK;
using TelreRex.UICommon.Collections;

namespace TelreRex.Client.Models.Analytics
{
    /// <summary>
    /// Implement a lazy handling of events from object collection. 
    /// When someone requests the subscription to one of the objects in the collection, it returns the lazy subscription.
    /// When the object collection is updated with new instances 
    /// which have matching the Marker property with earlier requested lazy subscriptions, 
    /// the new event subscription is created.
    /// That provides protection against attempts to subscribe to missing objects like deleted cameras.
    /// </summary>
    internal abstract class EventSourceWithLazySubscriptions<T> : IEventSource where T : IMarked
    {
        private readonly ICollection<T> _collection;
        private readonly IDisposable _collectionChangedHandler;

        private readonly object _lazySubscriptionsLocker = new();

        /// <summary>
        /// Maps each handed-out lazy subscription to the configuration it was created from; all
        /// access goes through _lazySubscriptionsLocker.
        /// </summary>
        private readonly Dictionary<LazyEventSubscription, SubscriptionConfiguration>
            _lazySubscriptions = new();

        protected EventSourceWithLazySubscriptions(ICollection<T> collection)
        {
            _collection = collection ?? throw new ArgumentNullException(nameof(collection));

            // The collection must also implement INotifyCollectionChanged, or this cast throws
            // InvalidCastException.
            _collectionChangedHandler =
                new CollectionChangedHandler<T>((INotifyCollectionChanged)collection, OnInstancesConnected,
                    OnInstancesDisconnected);
        }

        public void Dispose()
        {
            // Change handling stops first, so no new targets are attached while the lazy
            // subscriptions are being disposed.
            _collectionChangedHandler.Dispose();
            lock (_lazySubscriptionsLocker)
            {
                // A snapshot is taken and the dictionary cleared before disposing. Each Dispose
                // raises Disposed, whose handler removes the entry on this same thread, and
                // enumerating the live dictionary at that point would fail.
                var keyValuePairs = _lazySubscriptions.ToList();
                _lazySubscriptions.Clear();
                foreach (var pair in keyValuePairs)
                {
                    pair.Key.Dispose();
                }
            }
        }

        public IEventSubscription Subscribe(IReadOnlyList<SubscriptionConfiguration> configurations)
        {
            // ToList forces every lazy subscription to be created and registered before
            // UpdateTarget scans the collection.
            var lazySubscriptions = configurations.Select(CreateLazySubscription).ToList();

            // Attach the new lazy subscriptions to instances already present in the collection
            UpdateTarget(_collection);
            return new CompositeEventSubscription(lazySubscriptions);
        }

        private void OnInstancesConnected(IEnumerable<T> instances)
        {
            UpdateTarget(instances);
        }

        private void UpdateTarget(IEnumerable<T> instances)
        {
            foreach (var target in instances)
            {
                var marker = target.Marker;

                lock (_lazySubscriptionsLocker)
                {
                    // Selects every lazy subscription for the marker, including ones that already
                    // have a target. Each Subscribe call therefore calls SubscribeBy again for
                    // earlier subscriptions whose instances are present and passes the new result
                    // to SetTarget.
                    var lazySubscriptions = _lazySubscriptions.Where(pair => pair.Value.Source == marker);
                    foreach (var pair in lazySubscriptions)
                    {
                        var lazySubscription = pair.Key;
                        var subscriptionInfo = pair.Value;
                        // SubscribeBy runs while the lock is held, so a slow subclass subscription
                        // blocks Subscribe, Dispose and the other collection updates.
                        var eventSubscription = SubscribeBy(target, subscriptionInfo.EventTypes);
                        lazySubscription.SetTarget(eventSubscription);
                    }
                }
            }
        }

        private IEventSubscription CreateLazySubscription(SubscriptionConfiguration subscriptionInfo)
        {
            lock (_lazySubscriptionsLocker)
            {
                var subscription = new LazyEventSubscription();
                subscription.Disposed += Subscription_Disposed;
                _lazySubscriptions.Add(subscription, subscriptionInfo);

                return subscription;
            }
        }

        private void RemoveLazySubscription(LazyEventSubscription lazyEventSubscription)
        {
            lock (_lazySubscriptionsLocker)
            {
                lazyEventSubscription.Disposed -= Subscription_Disposed;
                _lazySubscriptions.Remove(lazyEventSubscription);
            }
        }

        private void OnInstancesDisconnected(IEnumerable<T> markers)
        {
        }

        private void Subscription_Disposed(object sender, EventArgs e)
        {
            // The Disposed event must be raised with the lazy subscription itself as sender, or
            // this cast throws.
            var lazyEventSubscription = (LazyEventSubscription)sender;
            RemoveLazySubscription(lazyEventSubscription);
        }

        protected abstract T FindInstance(Marker marker);
        protected abstract IEventSubscription SubscribeBy(T instance, IEnumerable<Type> eventTypes);
    }
}
