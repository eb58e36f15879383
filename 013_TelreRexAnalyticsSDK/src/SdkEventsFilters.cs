/*
 * Defines the filter that EventsStreamReader serializes as the JSON body of its stream request. It
 * holds optional sub-filters for channels, service events, event properties, alarms, conditions
 * and compound events, and the reader's serializer settings leave null ones out of the body. The
 * sub-filters are plain holders of flags or ID lists.
 */
using System;
using System.Collections.Generic;
using TelreRex.Analytics.SDK.JsonConverters;
using Newtonsoft.Json;

namespace TelreRex.Analytics.SDK
{
#nullable enable
    public class EventsStreamFilter : IEquatable<EventsStreamFilter>
    {
        public List<ChannelFilter>? ChannelFilters { get; set; }

        public ServiceEventsFilter? ServiceEventsFilter { get; set; }

        public EventPropertiesFilter? EventPropertiesFilter { get; set; }

        public AlarmEventsFilter? AlarmEvents { get; set; }

        public ConditionsFilter? ConditionsFilter { get; set; }

        public CompoundEventsFilter? CompoundEventsFilter { get; set; }
        
        /// <summary>
        /// Compares each property with the static object.Equals, so two nulls match. The sub-filter
        /// classes here define no Equals of their own, so non-null sub-filters match only when they
        /// are the same instance, and the same holds for lists.
        /// </summary>
        public bool Equals(EventsStreamFilter? other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            return Equals(ChannelFilters, other.ChannelFilters)
                   && Equals(ServiceEventsFilter, other.ServiceEventsFilter)
                   && Equals(EventPropertiesFilter, other.EventPropertiesFilter)
                   && Equals(AlarmEvents, other.AlarmEvents)
                   && Equals(ConditionsFilter, other.ConditionsFilter)
                   && Equals(CompoundEventsFilter, other.CompoundEventsFilter);
        }

        /// <summary>
        /// Accepts only the exact same runtime type, so a subclass instance never equals a base
        /// instance.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((EventsStreamFilter)obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    public class ServiceEventsFilter
    {
        public bool Parking             { get; set; }
        public bool RepeatedPassage     { get; set; }
        public bool EditDB              { get; set; }
        public bool PersonCheckpoint    { get; set; }
    }

    public class EventPropertiesFilter
    {
        public bool IncludeTest { get; set; }
    }

    public class AlarmEventsFilter
    {
        public bool CodeAlarmEvents { get; set; }
        public bool AutoAlarmEvents { get; set; }
    }

    public class ConditionsFilter
    {
        public IReadOnlyList<string>? ConditionsIds { get; set; }
    }

    public class CompoundEventsFilter
    {
        public IReadOnlyList<string>? GestureConditionsIds { get; set; }
    }
#nullable disable
}
