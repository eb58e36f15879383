using System;

namespace TelreRex.Analytics.Core
{
    /// <summary>
    /// A stored count of one object class on a channel at one moment.
    /// </summary>
    public class StoredClassCountingNotifyEvent
    {
        public Guid Id { get; init; }

        public ChannelMarker Channel { get; init; }

        public DateTime TimeStamp { get; init; }

        public ObjectClassType ClassType { get; init; }

        public int Value { get; init; }
    }
}
