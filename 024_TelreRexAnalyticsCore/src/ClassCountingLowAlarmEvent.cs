/*
 * Low variant of the class-counting alarm. Only its concrete type tells it apart from the high
 * variant.
 */
using System;
using System.Collections.Generic;

namespace TelreRex.Analytics.Core
{
    public class ClassCountingLowAlarmEvent : ClassCountingAlarmEvent
    {
        /// <summary>
        /// Forwards every argument unchanged by name and adds no state or checks.
        /// </summary>
        public ClassCountingLowAlarmEvent(AlarmConditionDescription alarmCondition, DateTime timestamp, AnalyticsEvent causeEvent, IReadOnlyList<Guid> notifyEvents, int channelID, ObjectClassType classType, int value, TimeSpan trackingTime)
            : base(
                alarmCondition: alarmCondition, 
                timestamp: timestamp, 
                causeEvent: causeEvent, 
                notifyEvents: notifyEvents, 
                channelID: channelID, 
                classType: classType, 
                value: value, 
                trackingTime: trackingTime)
        {
        }
    }
}
