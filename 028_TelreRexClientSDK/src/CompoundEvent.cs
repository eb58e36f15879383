/*
 * Base for analytics events that also carry the triggering alarm condition and the triggered
 * channel groups, which are empty rather than null by default.
 */
using TelreRex.Play;

namespace TelreRex.Client.SDK;

public abstract class CompoundEvent : AnalyticsEvent
{
    public AlarmConditionDescription Condition { get; set; }

    public IReadOnlyList<string> TriggeredChannelsGroups { get; set; } = Array.Empty<string>();

    protected CompoundEvent(Marker channelMarker, Marker analyticsServerMarker) : base(channelMarker, analyticsServerMarker)
    {
    }
}
