/*
 * Adds the list of triggered channel groups to the base alarm event. The constructor is protected,
 * so instances come only from subclasses such as the code alarm event, which passes the list up.
 */
namespace TelreRex.Analytics.Core
{
    using System;
    using System.Collections.Generic;

    public class AlarmEvent : AlarmEventBase
    {
        public IReadOnlyList<ChannelsGroup> TriggeredChannelsGroups { get; }

        protected AlarmEvent(
            AlarmConditionDescription alarmCondition,
            DateTime timestamp,
            AnalyticsEvent causeEvent,
            int channelID,
            IReadOnlyList<ChannelsGroup> triggeredChannelsGroups)
            : base(alarmCondition, timestamp, causeEvent, channelID)
        {
            TriggeredChannelsGroups = triggeredChannelsGroups;
        }
    }
}
