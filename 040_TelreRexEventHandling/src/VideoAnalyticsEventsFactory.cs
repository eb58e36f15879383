using TelreRex.Client.SDK;
using TelreRex.Enterprise.Domain.Shared;

namespace TelreRex.EventHandling;

/// <summary>
/// Makes the client's analytics event for an event kind that the enterprise server names: the known
/// event type called as the kind, with or without the "Event" ending; an unknown kind gives
/// <see cref="UnknownAnalyticsEvent"/>.
/// </summary>
public static class VideoAnalyticsEventsFactory
{
    private static readonly IReadOnlyDictionary<string, Type> NameToType =
        KnownEventTypes.AllAnalyticsEventTypes.ToDictionary(type => type.Name);

    public static AnalyticsEvent CreateAnalyticsEvent(AnalyticsEventKind eventKind, Marker channelMarker)
    {
        var name = eventKind.InternalName;
        if (!NameToType.TryGetValue(name, out var type) && !NameToType.TryGetValue(name + "Event", out type))
        {
            type = typeof(UnknownAnalyticsEvent);
        }

        return (AnalyticsEvent)Activator.CreateInstance(type, channelMarker, channelMarker.CropToServerMarker())!;
    }
}
