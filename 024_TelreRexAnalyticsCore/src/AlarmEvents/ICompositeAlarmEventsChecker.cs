/*
 * Declares a disposable checker that turns a channel's analytics events into info events.
 */
using System;
using System.Collections.Generic;

namespace TelreRex.Analytics.Core.AlarmEvents;

public interface ICompositeAlarmEventsChecker : IDisposable
{
    IReadOnlyList<InfoEventBase> CheckConditions(
        IReadOnlyList<AnalyticsEvent> events, int channelID);
}
