/*
 * Base match for number-recognition triggers that filters events by their movement direction.
 */
using System.Collections.Generic;

namespace TelreRex.Analytics.Core
{
    public abstract class DirectionTrigger<TNumberRecognitionEvent> : AnalyticsEventTrigger<TNumberRecognitionEvent>
        where TNumberRecognitionEvent : NumberRecognitionEvent
    {
        public MovingDirection Direction { get; set; }

        protected override bool Matches(TNumberRecognitionEvent ev, IReadOnlyList<AnalyticsObject> objects)
        {
            // None matches every event; any other value must equal the event's direction.
            return Direction == MovingDirection.None || Direction == ev.Direction;
        }
    }
}
