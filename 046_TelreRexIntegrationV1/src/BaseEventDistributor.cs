using TelreRex.Client.SDK;

namespace TelreRex.IntegrationV1;

/// <summary>
/// Hands each asked-for event type to the subscriber that raises it; one subscription carries the
/// events of them all, and disposing it disposes theirs.
/// </summary>
internal abstract class BaseEventDistributor : IEventDistributor, IDisposable
{
	protected abstract IReadOnlyList<IDominationEventSubscriber> Subscribers { get; }

	public IEventSubscription SubscribeTo(IReadOnlyList<Type> eventTypes)
	{
		var subscriptions = eventTypes
			.SelectMany(eventType => Subscribers.Where(subscriber => subscriber.EventTypeMatch(eventType))
				.Select(subscriber => subscriber.Subscribe(eventType)))
			.ToList();
		var result = new ManualEventSubscription();
		foreach (var subscription in subscriptions)
			subscription.NewEvent += (sender, markerEvent) => result.RaiseEvent(sender, markerEvent);
		result.Disposed += (_, _) => subscriptions.ForEach(subscription => subscription.Dispose());
		return result;
	}

	public void Dispose()
	{
		foreach (var subscriber in Subscribers)
			subscriber.Dispose();
	}
}
