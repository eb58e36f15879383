using System;
using System.Collections.Generic;

namespace TelreRex.Analytics.Core
{
    /// <summary>
    /// A stored alarm raised by a gesture condition: the gesture and the two events that met it.
    /// </summary>
    public class StoredGestureConditionEvent : StoredAlarmEvent<TriggerConditionEvent>
    {
        public PersonGesture Gesture { get; }

        public TriggerConditionEvent FaceEvent { get; }

        public StoredGestureConditionEvent(Guid id, ChannelMarker channel, AlarmConditionDescription alarmCondition,
            DateTime timeStamp, TriggerConditionEvent gestureEvent, TriggerConditionEvent faceEvent, PersonGesture gesture,
            IReadOnlyList<Guid> triggeredChannelsGroups)
            : base(id, channel, alarmCondition, timeStamp, gestureEvent, triggeredChannelsGroups)
        {
            Gesture = gesture;
            FaceEvent = faceEvent;
        }
    }
}
