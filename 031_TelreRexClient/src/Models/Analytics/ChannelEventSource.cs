/*
 * Connects the lazy-subscription base class to the server's channels. The watched collection is
 * the provider's AllChannels, and each matching channel is subscribed through its event
 * distributor with the requested event types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;

namespace TelreRex.Client.Models.Analytics
{
    /// <summary>
    /// Implement IEventSource to handle events from IServerChannel collection
    /// </summary>
    internal class ChannelEventSource : EventSourceWithLazySubscriptions<IServerChannel>
    {
        private IChannelsProvider ChannelsProvider { get; }

        public ChannelEventSource(IChannelsProvider channelsProvider) : base(channelsProvider.AllChannels)
        {
            ChannelsProvider = channelsProvider ?? throw new ArgumentNullException(nameof(channelsProvider));
        }

        protected override IServerChannel FindInstance(Marker marker)
        {
            return ChannelsProvider.FindAnyChannel(marker);
        }

        protected override IEventSubscription SubscribeBy(IServerChannel channel, IEnumerable<Type> eventTypes)
        {
            // The event types are copied into an array because SubscribeTo takes an array.
            return channel.GetEventDistributor().SubscribeTo(eventTypes.ToArray());
        }
    }
}
