/*
 * Alarm record whose cause is a recognized code event; it adds the alarm code and the triggered
 * code groups to the base fields. The constructor takes the code groups before the channel groups,
 * the reverse of the base order.
 */
using System;
using System.Collections.Generic;

namespace TelreRex.Analytics.Core
{
    public class StoredCodeAlarmEvent : StoredAlarmEvent<StoredCodeRecognizedEvent>
    {
        public AlarmCode AlarmCode { get; }

        public IReadOnlyList<Guid> TriggeredCodesGroups { get; }

        public StoredCodeAlarmEvent(Guid id, ChannelMarker channel, AlarmConditionDescription alarmCondition,
            DateTime timeStamp, StoredCodeRecognizedEvent causeEvent, AlarmCode alarmCode,
            IReadOnlyList<Guid> triggeredCodesGroups, IReadOnlyList<Guid> triggeredChannelsGroups)
            : base(id, channel, alarmCondition, timeStamp, causeEvent, triggeredChannelsGroups)
        {
            AlarmCode = alarmCode;
            TriggeredCodesGroups = triggeredCodesGroups;
        }
    }
}
