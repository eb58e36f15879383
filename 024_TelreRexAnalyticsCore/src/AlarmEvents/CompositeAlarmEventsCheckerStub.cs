/*
 * Placeholder composite checker that returns no events for any input and releases nothing on
 * dispose.
 */
using System;
using System.Collections.Generic;

namespace TelreRex.Analytics.Core.AlarmEvents;

public class CompositeAlarmEventsCheckerStub : ICompositeAlarmEventsChecker
{
    public IReadOnlyList<InfoEventBase> CheckConditions(IReadOnlyList<AnalyticsEvent> events, int channelID) => Array.Empty<AlarmEvent>();

    public void Dispose()
    {
    }
}
