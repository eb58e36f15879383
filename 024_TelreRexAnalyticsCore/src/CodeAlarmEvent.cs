/*
 * Alarm event raised from a recognized code. It records the matched alarm code and the triggered
 * code groups, while the base keeps the channel groups. The constructor accepts the cause only as
 * a CodeRecognizedEvent.
 */
namespace TelreRex.Analytics.Core
{
    using System;
    using System.Collections.Generic;
    using Newtonsoft.Json;

    public class CodeAlarmEvent : AlarmEvent
    {
        /// <summary>
        /// Hides the base property with a cast. The cast succeeds for any instance built by this
        /// constructor, and a null cause gives null.
        /// </summary>
        public new CodeRecognizedEvent CauseEvent => (CodeRecognizedEvent) base.CauseEvent;

        public AlarmCode AlarmCode { get; }

        public IReadOnlyList<CodesGroup> TriggeredCodesGroups { get; }

        public CodeAlarmEvent(AlarmConditionDescription alarmCondition,
                              DateTime timeStamp,
                              CodeRecognizedEvent causeEvent,
                              AlarmCode alarmCode,
                              int channelID,
                              IReadOnlyList<CodesGroup> triggeredCodesGroups,
                              IReadOnlyList<ChannelsGroup> triggeredChannelsGroups)
            : base(alarmCondition, timeStamp, causeEvent, channelID, triggeredChannelsGroups)
        {
            AlarmCode = alarmCode;
            TriggeredCodesGroups = triggeredCodesGroups;
        }
    }
}
