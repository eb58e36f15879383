using System;
using System.Collections.Generic;

namespace TelreRex.Analytics.Core
{
    /// <summary>
    /// A stored alarm raised by a recognized plate: the car and the car groups that fired.
    /// </summary>
    public class StoredAutoAlarmEvent : StoredAlarmEvent<LicensePlateRecognizedEvent>
    {
        public CarProperties Auto { get; }

        public IReadOnlyList<Guid> TriggeredAutoGroups { get; }

        public StoredAutoAlarmEvent(Guid id, ChannelMarker channel, AlarmConditionDescription alarmCondition,
            DateTime timeStamp, LicensePlateRecognizedEvent causeEvent, CarProperties auto,
            IReadOnlyList<Guid> triggeredAutoGroups, IReadOnlyList<Guid> triggeredChannelsGroups)
            : base(id, channel, alarmCondition, timeStamp, causeEvent, triggeredChannelsGroups)
        {
            Auto = auto;
            TriggeredAutoGroups = triggeredAutoGroups;
        }
    }
}
