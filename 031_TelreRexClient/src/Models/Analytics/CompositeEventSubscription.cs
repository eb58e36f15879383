using System;
using System.Collections.Generic;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;

namespace TelreRex.Client.Models.Analytics
{
    /// <summary>
    /// One subscription made of several: it passes on the events of each and disposes them all.
    /// </summary>
    internal sealed class CompositeEventSubscription : IEventSubscription
    {
        private readonly IReadOnlyList<IEventSubscription> _subscriptions;

        public CompositeEventSubscription(IReadOnlyList<IEventSubscription> subscriptions)
        {
            _subscriptions = subscriptions ?? throw new ArgumentNullException(nameof(subscriptions));
            foreach (var subscription in _subscriptions)
            {
                subscription.NewEvent += OnNewEvent;
            }
        }

        public event EventHandler<MarkerEvent> NewEvent;

        private void OnNewEvent(object sender, MarkerEvent e) => NewEvent?.Invoke(this, e);

        public void Dispose()
        {
            foreach (var subscription in _subscriptions)
            {
                subscription.NewEvent -= OnNewEvent;
                subscription.Dispose();
            }
        }
    }
}
