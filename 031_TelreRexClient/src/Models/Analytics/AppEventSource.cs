/*
 * Splits subscription configurations among four owned event sources: channel system events, pin
 * events, analytics events and Orion events. For each source it keeps only the configurations
 * whose marker passes a per-source check and only the event types deriving from that source's base
 * event class. It then subscribes each source with its own non-empty slice and returns the results
 * as one composite subscription. A configuration can feed several sources when its event types
 * span several base classes. Event types matching no base class are dropped without error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Catel.IoC;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;

namespace TelreRex.Client.Models.Analytics
{
    public class AppEventSource : IEventSource
    {
        private ChannelEventSource ChannelEventSource { get; }

        private PinEventSource PinEventSource { get; }

        private AnalyticsEventSourceNew AnalyticsEventSource { get; }

        private OrionEventSource OrionEventSource { get; }

        public AppEventSource(IChannelsProvider channelsProvider,
            IAnalyticsEventSource analyticsEventSource,
            IChannelsPinsProvider pinsProvider,
            IOrionEventsDispatcher orionEventsDispatcher)
        {
            if (channelsProvider is null)
            {
                throw new ArgumentNullException(nameof(channelsProvider));
            }

            if (analyticsEventSource is null)
            {
                throw new ArgumentNullException(nameof(analyticsEventSource));
            }

            if (pinsProvider is null)
            {
                throw new ArgumentNullException(nameof(pinsProvider));
            }

            ChannelEventSource = new ChannelEventSource(channelsProvider);
            PinEventSource = new PinEventSource(pinsProvider);
            // The dependency resolver comes from Catel's GetDependencyResolver extension on this
            // instance. The analytics source uses it on each Subscribe call to resolve a channel
            // provider.
            AnalyticsEventSource = new AnalyticsEventSourceNew(analyticsEventSource, this.GetDependencyResolver());
            OrionEventSource = new OrionEventSource(orionEventsDispatcher);
        }

        /// <summary>
        /// Disposes the four sources it created in the constructor.
        /// </summary>
        public void Dispose()
        {
            AnalyticsEventSource.Dispose();
            ChannelEventSource.Dispose();
            PinEventSource.Dispose();
            OrionEventSource.Dispose();
        }

        /// <summary>
        /// Example: a configuration whose marker yields a camera index and whose types are one
        /// ChannelSystemEvent subclass and one AnalyticsEvent subclass gives a one-type slice to
        /// the channel source and a one-type slice to the analytics source. The pin source gets
        /// nothing unless the marker also parses as a pin marker, so the composite holds two
        /// subscriptions.
        /// </summary>
        public IEventSubscription Subscribe(IReadOnlyList<SubscriptionConfiguration> configurations)
        {
            var channelEventSourceConfigurations = GetConfigurationsForChannelEventSource(configurations);
            var pinEventSourceConfigurations = GetConfigurationsForPinEventSource(configurations);
            var analyticsSourceConfigurations = GetConfigurationsForAnalyticsSource(configurations);
            var orionSourceConfigurations = GetConfigurationsForOrionSource(configurations);
            var subscriptions = new List<IEventSubscription>();

            // A source whose slice is empty is not called at all, so it creates no subscription.
            if (channelEventSourceConfigurations.Count > 0)
            {
                var channelSubscription = ChannelEventSource.Subscribe(channelEventSourceConfigurations);
                subscriptions.Add(channelSubscription);
            }

            if (orionSourceConfigurations.Count > 0)
            {
                var orionSubscription = OrionEventSource.Subscribe(orionSourceConfigurations);
                subscriptions.Add(orionSubscription);
            }

            if (pinEventSourceConfigurations.Count > 0)
            {
                var pinSubscription = PinEventSource.Subscribe(pinEventSourceConfigurations);
                subscriptions.Add(pinSubscription);
            }

            if (analyticsSourceConfigurations.Count > 0)
            {
                var analyticsSubscription = AnalyticsEventSource.Subscribe(analyticsSourceConfigurations);
                subscriptions.Add(analyticsSubscription);
            }

            return new CompositeEventSubscription(subscriptions);
        }

        private static void CheckForUnknownSourcesOrEvents(
            IReadOnlyList<SubscriptionConfiguration> allSubscriptionConfigurations,
            params IReadOnlyList<SubscriptionConfiguration>[] usedConfigurationsList)
        {
        }

        private static IReadOnlyList<SubscriptionConfiguration> GetConfigurationsForChannelEventSource(
            IReadOnlyList<SubscriptionConfiguration> allConfigurations)
        {
            // Channel, analytics and Orion slices accept any marker that yields a camera index;
            // only the event-type filter differs between them.
            return FilterConfigurations(allConfigurations,
                marker => marker.TryGetCameraIndex(out _),
                IsChannelSystemEventType);
        }

        private static IReadOnlyList<SubscriptionConfiguration> GetConfigurationsForPinEventSource(
            IReadOnlyList<SubscriptionConfiguration> allConfigurations)
        {
            // Pin slices need the marker to parse as a camera pin marker; the three parsed values
            // are discarded.
            return FilterConfigurations(allConfigurations,
                marker => marker.TryParseCameraPinMarker(out _, out _, out _),
                IsPinEventType);
        }

        private static IReadOnlyList<SubscriptionConfiguration> GetConfigurationsForAnalyticsSource(
            IReadOnlyList<SubscriptionConfiguration> allConfigurations)
        {
            return FilterConfigurations(allConfigurations,
                marker => marker.TryGetCameraIndex(out _),
                IsAnalyticsEventType);
        }

        private static IReadOnlyList<SubscriptionConfiguration> GetConfigurationsForOrionSource(
            IReadOnlyList<SubscriptionConfiguration> allConfigurations)
        {
            return FilterConfigurations(allConfigurations,
                marker => marker.TryGetCameraIndex(out _),
                IsOrionEventType);
        }

        /// <summary>
        /// Builds a new configuration from each input whose marker passes the check and which has
        /// at least one matching event type. Only the source and the filtered event types are
        /// passed to the new configuration, so the inputs are never modified.
        /// </summary>
        private static IReadOnlyList<SubscriptionConfiguration> FilterConfigurations(
            IReadOnlyList<SubscriptionConfiguration> allConfigurations, Func<Marker, bool> markerFilter,
            Func<Type, bool> eventTypeFilter)
        {
            var list = new List<SubscriptionConfiguration>(allConfigurations.Count);
            foreach (var subscriptionConfiguration in allConfigurations)
            {
                var source = subscriptionConfiguration.Source;
                if (!markerFilter(source))
                {
                    continue;
                }

                // Materialized so that the count check and the new configuration work on the same
                // list.
                var eventTypes = subscriptionConfiguration.EventTypes.Where(eventTypeFilter).ToList();
                if (eventTypes.Count <= 0)
                {
                    continue;
                }

                var filteredConfiguration = new SubscriptionConfiguration(source, eventTypes);
                list.Add(filteredConfiguration);
            }

            return list;
        }

        /// <summary>
        /// IsAssignableFrom matches the base class itself as well as every type deriving from it,
        /// so asking for ChannelSystemEvent directly also routes to the channel source.
        /// </summary>
        private static bool IsChannelSystemEventType(Type eventType) =>
            typeof(ChannelSystemEvent).IsAssignableFrom(eventType);

        private static bool IsPinEventType(Type eventType) => typeof(PinEvent).IsAssignableFrom(eventType);

        private static bool IsAnalyticsEventType(Type eventType) => typeof(AnalyticsEvent).IsAssignableFrom(eventType);

        private static bool IsOrionEventType(Type eventType) => typeof(OrionEvent).IsAssignableFrom(eventType);
    }
}
