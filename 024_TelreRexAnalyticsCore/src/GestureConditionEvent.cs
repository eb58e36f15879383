/*
 * Gesture alarm built from a gesture trigger event and a face trigger event. TriggerConditionEvent
 * reduces each of them to an id and a timestamp.
 */
using System;
using System.Collections.Generic;

namespace TelreRex.Analytics.Core;

public class GestureConditionEvent : CompoundEventBase
{
    public GestureConditionEvent(AlarmConditionDescription gestureCondition, PersonGesture gesture, TriggerConditionEvent gestureEvent, TriggerConditionEvent faceEvent, IReadOnlyList<ChannelsGroup> triggeredChannelsGroups)
        : base(alarmCondition: gestureCondition, triggeredChannelsGroups: triggeredChannelsGroups)
    {
        // A new id is drawn on every construction, so two events built from the same inputs still
        // get different ids.
        Id = Guid.NewGuid();
        // This is the same object that the base stores as AlarmCondition, exposed under a
        // gesture-specific name.
        GestureCondition = gestureCondition;
        Gesture = gesture;
        GestureEvent = gestureEvent;
        FaceEvent = faceEvent;
    }

    public Guid Id { get; }

    public AlarmConditionDescription GestureCondition { get; }

    public PersonGesture Gesture { get; }

    public TriggerConditionEvent GestureEvent { get; }

    public TriggerConditionEvent FaceEvent { get; }
}

public class TriggerConditionEvent
{
    public TriggerConditionEvent(Guid id, DateTime timestamp)
    {
        ID = id;
        Timestamp = timestamp;
    }

    public Guid ID { get; }

    public DateTime Timestamp { get; }
}
