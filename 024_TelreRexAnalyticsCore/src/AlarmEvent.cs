namespace TelreRex.Analytics.Core
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Id is generated per instance. The constructor is protected, so only subclasses create
    /// alarms, and arguments are stored unchecked.
    /// </summary>
    public class AlarmEvent
    {
        public Guid Id { get; } = Guid.NewGuid();

        public AlarmConditionDescription AlarmCondition { get; }

        public DateTime Timestamp { get; }

        public AnalyticsEvent CauseEvent { get; }

        public int ChannelID { get; }

        public IReadOnlyList<ChannelsGroup> TriggeredChannelsGroups { get; }

        protected AlarmEvent(
            AlarmConditionDescription alarmCondition,
            DateTime timestamp,
            AnalyticsEvent causeEvent,
            int channelID,
            IReadOnlyList<ChannelsGroup> triggeredChannelsGroups)
        {
            AlarmCondition = alarmCondition;
            Timestamp = timestamp;
            CauseEvent = causeEvent;
            ChannelID = channelID;
            TriggeredChannelsGroups = triggeredChannelsGroups;
        }
    }
}
