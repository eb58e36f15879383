/*
 * Adapts camera pins to the lazy-subscription base: the base gets every pin from the provider, a
 * marker is resolved to any pin through the provider, and subscribing asks that pin's event
 * distributor for the requested event types as an array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models.Analytics
{
    // ReSharper disable once ClassNeverInstantiated.Global
    internal class PinEventSource : EventSourceWithLazySubscriptions<ICameraPin>
    {
        private IChannelsPinsProvider PinsProvider { get; }
        public PinEventSource(IChannelsPinsProvider pinsProvider) : base(pinsProvider.AllPins)
        {
            PinsProvider = pinsProvider ?? throw new ArgumentNullException(nameof(pinsProvider));
        }

        protected override ICameraPin FindInstance(Marker marker)
        {
            return PinsProvider.FindAnyPin(marker);
        }

        protected override IEventSubscription SubscribeBy(ICameraPin pin, IEnumerable<Type> eventTypes)
        {
            return pin.GetEventDistributor().SubscribeTo(eventTypes.ToArray());
        }
    }
}
