using System;
using System.Collections.Generic;

namespace TelreRex.Analytics.Core.AlarmEvents;

public interface IAlarmEventsChecker : IDisposable
{
    /// <summary>
    /// Checks a batch of events for one channel against the given groups and returns any resulting
    /// alarms.
    /// </summary>
    IReadOnlyList<AlarmEvent> CheckConditions(
        IReadOnlyList<AnalyticsEvent> events, IReadOnlyList<ChannelsGroup> channelsGroups, int channelID);
}
