using System;
using System.Collections.Generic;
using System.Linq;

namespace TelreRex.Analytics.Core.AlarmEvents;

public interface IAlarmEventsChecker : IDisposable
{
    /// <summary>
    /// Checks a batch of events for one channel against the given groups and returns any resulting
    /// alarms.
    /// </summary>
    IReadOnlyList<AlarmEvent> CheckConditions(
        IReadOnlyList<AnalyticsEvent> events, IReadOnlyList<ChannelsGroup> channelsGroups, int channelID)
        => CheckConditions(events, new Lazy<IReadOnlyList<ChannelsGroup>>(channelsGroups), channelID).OfType<AlarmEvent>().ToList();

    /// <summary>
    /// The form of the checkers whose results are any information events and that read the
    /// channel's groups only when they need them. A checker of the form above is asked only for
    /// a channel in some group.
    /// </summary>
    IReadOnlyList<InfoEventBase> CheckConditions(
        IReadOnlyList<AnalyticsEvent> events, Lazy<IReadOnlyList<ChannelsGroup>> channelsGroups, int channelID)
        => channelsGroups.Value.Count == 0 ? Array.Empty<InfoEventBase>() : CheckConditions(events, channelsGroups.Value, channelID);
}
