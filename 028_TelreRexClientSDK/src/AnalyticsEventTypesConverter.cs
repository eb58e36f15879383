namespace TelreRex.Client.SDK;

/// <summary>
/// Names the analytics event types for settings, and finds them again by those names; names that
/// no known type has are skipped.
/// </summary>
public static class AnalyticsEventTypesConverter
{
    private static readonly IReadOnlyDictionary<string, Type> NameToType =
        KnownEventTypes.AllAnalyticsEventTypes.ToDictionary(type => type.Name);

    public static string ToEventName(Type eventType)
    {
        if (NameToType.TryGetValue(eventType.Name, out var known) && known == eventType)
            return eventType.Name;
        throw new ArgumentOutOfRangeException(nameof(eventType), "Unknown event type!");
    }

    public static IReadOnlyList<Type> ToEventTypes(this IReadOnlyList<string> eventNames) =>
        eventNames.Where(NameToType.ContainsKey).Select(name => NameToType[name]).ToList();
}
