namespace TelreRex.Client.SDK;

/// <summary>
/// The event types wanted from one source (a channel, pin or server).
/// </summary>
public sealed class SubscriptionConfiguration(Marker source, IReadOnlyList<Type> eventTypes)
{
    public Marker Source { get; } = source;

    public IReadOnlyList<Type> EventTypes { get; } = eventTypes;
}
