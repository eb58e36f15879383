/*
 * Abstract base for class-counting alarms. Along with the common alarm data, it keeps the counted
 * object class, the count value, the tracking time and the ids of the notify events behind the
 * alarm.
 */
using System;
using System.Collections.Generic;

namespace TelreRex.Analytics.Core
{
    public abstract class ClassCountingAlarmEvent : AlarmEventBase
    {
        public ObjectClassType ClassType { get; }

        public int Value { get; }

	    public TimeSpan TrackingTime { get; }

	    public IReadOnlyList<Guid> NotifyEvents { get; }

	    protected ClassCountingAlarmEvent(AlarmConditionDescription alarmCondition, DateTime timestamp, AnalyticsEvent causeEvent, IReadOnlyList<Guid> notifyEvents, int channelID, ObjectClassType classType, int value, TimeSpan trackingTime)
		    : base(
			    alarmCondition: alarmCondition, 
			    timestamp: timestamp, 
			    causeEvent: causeEvent, 
			    channelID: channelID)
	    {
		    // The list is stored as given, so a null list stays null.
		    NotifyEvents = notifyEvents;
		    ClassType = classType;
		    Value = value;
		    TrackingTime = trackingTime;
	    }
	}
}
