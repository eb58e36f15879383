namespace TelreRex.Client.SDK;

/// <summary>
/// The event types wanted from one source (a channel, pin or server), and the object classes
/// whose tracks go with them (none unless given).
/// </summary>
public sealed class SubscriptionConfiguration(Marker source, IReadOnlyList<Type> eventTypes, IReadOnlyList<Type>? objectTypes = null)
{
    public Marker Source { get; } = source;

    public IReadOnlyList<Type> EventTypes { get; } = eventTypes;

    public IReadOnlyList<Type> ObjectTypes { get; } = objectTypes ?? Array.Empty<Type>();
}
