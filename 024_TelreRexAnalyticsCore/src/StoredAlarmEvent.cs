/*
 * Immutable record of a raised alarm: the channel and condition, the time, the event that caused
 * it and the channel groups it triggered. The constructor is protected, so instances are built
 * only through a subclass that fixes TCauseEvent.
 */
using System;
using System.Collections.Generic;

namespace TelreRex.Analytics.Core
{
    public class StoredAlarmEvent<TCauseEvent>
    {
        public Guid Id { get; }

        public ChannelMarker Channel { get; }

        public AlarmConditionDescription AlarmCondition { get; }

        public DateTime TimeStamp { get; }

        public TCauseEvent? CauseEvent { get; }

        public IReadOnlyList<Guid> TriggeredChannelsGroups { get; }

        protected StoredAlarmEvent(Guid id, ChannelMarker channel, AlarmConditionDescription alarmCondition,
            DateTime timeStamp, TCauseEvent? causeEvent, IReadOnlyList<Guid> triggeredChannelsGroups)
        {
            Id = id;
            Channel = channel;
            AlarmCondition = alarmCondition;
            TimeStamp = timeStamp;
            CauseEvent = causeEvent;
            TriggeredChannelsGroups = triggeredChannelsGroups;
        }
    }
}
