/*
 * Alarm raised from a recognized license plate. It keeps the car's properties and the car groups
 * that matched, and hands the condition, time, cause event, channel and channel groups to
 * AlarmEvent.
 */
using System;
using System.Collections.Generic;

namespace TelreRex.Analytics.Core
{
    public class AutoAlarmEvent : AlarmEvent
    {
        /// <summary>
        /// Casts the base cause event back to the plate event type the constructor takes; any other
        /// type would throw here.
        /// </summary>
        public new LicensePlateRecognizedEvent CauseEvent => (LicensePlateRecognizedEvent)base.CauseEvent;

        public CarProperties Auto { get; }

        public IReadOnlyList<CarGroup> TriggeredAutoGroups { get; }

        public AutoAlarmEvent(AlarmConditionDescription alarmCondition, DateTime timeStamp, LicensePlateRecognizedEvent causeEvent, CarProperties auto, int channelID, IReadOnlyList<CarGroup> triggeredAutoGroups, IReadOnlyList<ChannelsGroup> triggeredChannelsGroups) 
            : base(alarmCondition, timeStamp, causeEvent, channelID, triggeredChannelsGroups)
        {
            Auto = auto;
            TriggeredAutoGroups = triggeredAutoGroups;
        }
    }
}
