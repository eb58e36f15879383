/*
 * Turns subscription configurations into analytics subscriptions. For each configuration it
 * resolves a channel provider, creates a subscription from the injected analytics source bound to
 * that provider, and then passes the configuration's source marker, event types and object types
 * to the provider's Track calls. All the resulting subscriptions are returned together as one
 * composite. NotifyEventSubscription wraps another subscription: it re-raises each of its events
 * and also sends each event to a notification service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Catel.IoC;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;
using TelreRex.Client.SDK.Exceptions;
using TelreRex.UICommon;

namespace TelreRex.Client.Models.Analytics
{
    /// <summary>
    ///     Implement IEventSource to handle analytics events.
    /// </summary>
    internal class AnalyticsEventSourceNew : IEventSource
    {
        private IAnalyticsEventSource AnalyticsEventSource { get; }

        private IDependencyResolver DependencyResolver { get; }

        public AnalyticsEventSourceNew(IAnalyticsEventSource analyticsEventSource,
            IDependencyResolver dependencyResolver)
        {
            AnalyticsEventSource = analyticsEventSource ??
                                   throw new ArgumentNullException(nameof(analyticsEventSource));
            DependencyResolver = dependencyResolver ?? throw new ArgumentNullException(nameof(dependencyResolver));
        }

        /// <summary>
        /// Subscription for events
        /// </summary>
        public IEventSubscription Subscribe(IReadOnlyList<SubscriptionConfiguration> configurations)
        {
            var subscriptions = new List<IEventSubscription>(configurations.Count);
            foreach (var subscriptionConfiguration in configurations)
            {
                var marker = subscriptionConfiguration.Source;
                // Resolved inside the loop, so the resolver is asked once per configuration and
                // each subscription is created against the provider returned for it.
                var analyticsChannelProvider = DependencyResolver.Resolve<IAnalyticsChannelProvider>();

                // The subscription is created before the provider is given any Track calls for
                // this configuration.
                var subscription = AnalyticsEventSource.CreateSubscription(analyticsChannelProvider);
                analyticsChannelProvider.Track(marker, "No name");

                foreach (var eventType in subscriptionConfiguration.EventTypes)
                {
                    // Every event type and object type is tracked with SourceTypeAnalytics.Manual,
                    // while the source marker goes through the overload taking a string.
                    analyticsChannelProvider.Track(eventType, SourceTypeAnalytics.Manual);
                }

                foreach (var knownObjectType in subscriptionConfiguration.ObjectTypes)
                {
                    analyticsChannelProvider.Track(knownObjectType, SourceTypeAnalytics.Manual);
                }

                subscriptions.Add(subscription);
            }

            // Holds one subscription per configuration, in input order; an empty list yields an
            // empty composite.
            return new CompositeEventSubscription(subscriptions);
        }

        public void Dispose()
        {
        }
    }

    internal class NotifyEventSubscription : IEventSubscription
    {
        private IEventSubscription ManualAnalyticsEventSubscription { get; }
        private INotificationService NotificationService { get; }

        public NotifyEventSubscription(IEventSubscription subscription, INotificationService notificationService)
        {
            ManualAnalyticsEventSubscription = subscription ?? throw new ArgumentNullException(nameof(subscription));
            NotificationService = notificationService ?? throw new ArgumentNullException(nameof(notificationService));
            // Forwarding starts as soon as the wrapper is constructed, not on a later call.
            ManualAnalyticsEventSubscription.NewEvent += EventSubscription_NewEvent;
        }

        private void EventSubscription_NewEvent(object sender, MarkerEvent ev)
        {
            // Subscribers get the event first and synchronously, so a failing notification cannot
            // keep it from them.
            NewEvent?.Invoke(sender, ev);
            // The notification task is handed to TaskWatcher.Watch with a failure message rather
            // than awaited, so this handler returns without waiting for it.
            TaskWatcher.Watch(NotificationService.NotifyAsync(ev), "Element notification failed!");
        }

        public void Dispose()
        {
            // Detached before disposing, so no event from the wrapped subscription is forwarded
            // during or after its disposal.
            ManualAnalyticsEventSubscription.NewEvent -= EventSubscription_NewEvent;
            ManualAnalyticsEventSubscription.Dispose();
        }

        public event EventHandler<MarkerEvent> NewEvent;
    }
}
