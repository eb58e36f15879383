using TelreRex.Client.SDK.Events;

namespace TelreRex.Client.SDK;

/// <summary>
/// The events of a source that raises none: its subscriptions never fire.
/// </summary>
public sealed class EventDistributorStub : IEventDistributor
{
    public IEventSubscription SubscribeTo(IReadOnlyList<Type> eventTypes) => new Subscription();

    private sealed class Subscription : IEventSubscription
    {
        public event EventHandler<MarkerEvent> NewEvent
        {
            add { }
            remove { }
        }

        public void Dispose()
        {
        }
    }
}
