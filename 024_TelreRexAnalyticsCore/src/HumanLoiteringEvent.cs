/*
 * Object event for loitering, recording the area id and how long the loitering lasted.
 */
using System;

namespace TelreRex.Analytics.Core
{
    public class HumanLoiteringEvent : ObjectRelatedEvent
    {
        public int AreaID { get; set; }

        public TimeSpan LoiteringTime { get; set; }
    }

}
