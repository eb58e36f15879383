/*
 * Event plumbing: a source hands out subscriptions for a list of configurations, a distributor
 * hands them out by event type, and each subscription raises NewEvent with marker events.
 */
using System;
using System.Collections.Generic;
using TelreRex.Client.SDK.Events;

namespace TelreRex.Client.SDK;

public interface IEventSource: IDisposable
{
    IEventSubscription Subscribe(IReadOnlyList<SubscriptionConfiguration> configurations);
}

public interface IEventDistributor
{
    IEventSubscription SubscribeTo(IReadOnlyList<Type> eventTypes);
}

public interface IEventSubscription: IDisposable
{
    event EventHandler<MarkerEvent> NewEvent;
}
