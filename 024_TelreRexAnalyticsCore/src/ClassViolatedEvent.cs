/*
 * Abstract frame event for a class count that breaks its limit, with the class, value and tracking
 * time.
 */
using System;

namespace TelreRex.Analytics.Core
{
    public abstract class ClassViolatedEvent : FrameEvent
    {
        public ObjectClassType ClassType { get; set; }

        public int Value { get; set; }

        public TimeSpan TrackingTime { get; set; }
    }
}
