using System;
using System.Collections.Generic;

namespace TelreRex.Analytics.Core
{
    /// <summary>
    /// A stored alarm of class counting: the notify event that broke the condition's limit.
    /// </summary>
    public class AlarmStoredEvent : StoredAlarmEvent<StoredClassCountingNotifyEvent>
    {
        public AlarmStoredEvent(Guid id, ChannelMarker channel, AlarmConditionDescription alarmCondition,
            DateTime timeStamp, StoredClassCountingNotifyEvent causeEvent, IReadOnlyList<Guid> triggeredChannelsGroups)
            : base(id, channel, alarmCondition, timeStamp, causeEvent, triggeredChannelsGroups)
        {
        }
    }
}
