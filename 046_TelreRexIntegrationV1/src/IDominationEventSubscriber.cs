/*
 * Checks whether an event type matches and subscribes to it, in generic or runtime-Type form.
 */
using System;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;

namespace TelreRex.IntegrationV1;

internal interface IDominationEventSubscriber : IDisposable
{
	bool EventTypeMatch<TEventType>()
		where TEventType : MarkerEvent;

	IEventSubscription Subscribe<TEventType>()
		where TEventType : MarkerEvent;

	bool EventTypeMatch(Type eventType);
	IEventSubscription Subscribe(Type eventType);
}
