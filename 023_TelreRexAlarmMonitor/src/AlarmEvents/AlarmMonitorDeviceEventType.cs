/*
 * Shared base for alarm-monitor event filters, each tied to one MarkerEvent subclass through
 * TEventType, which also supplies EventType and the default Name. Matches accepts only events
 * whose runtime type is exactly TEventType, so derived filters override it to add their own
 * criteria. Two filters are equal only when they are the same concrete class with the same
 * EventType. Clone is a shallow memberwise copy.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using TelreRex.Client.Controls;
using TelreRex.Client.Models.Analytics;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;

namespace TelreRex.AlarmMonitor.AlarmEvents
{
    /// <summary>
    /// Тип события на устройстве монитора тревог
    /// </summary>
    /// <typeparam name="TEventType">Тип события</typeparam>
    [DataContract(Namespace = "")]
    internal abstract class AlarmMonitorDeviceEventType<TEventType> : NotifyObject, IAlarmMonitorDeviceEventType
        where TEventType : MarkerEvent
    {
        /// <summary>
        /// Тип события
        /// </summary>
        public System.Type EventType
        {
            get
            {
                return typeof(TEventType);
            }
        }

        /// <inheritdoc/>
        [IgnoreDataMember]
        public virtual string Name
        {
            get
            {
                return EventTypeDefaultNames.GetName(typeof(TEventType));
            }
        }

        /// <inheritdoc/>
        public virtual bool Matches(MarkerEvent markerEvent)
        {
            // This is an exact type comparison, so an event whose class derives from TEventType
            // does not match.
            return EventType == markerEvent.GetType();
        }

        /// <inheritdoc/>
        public IAlarmMonitorDeviceEventType Clone()
        {
            // Reference-type settings held by derived filters, such as a group object or group
            // collection, are shared between the original and the copy.
            return (AlarmMonitorDeviceEventType<TEventType>)MemberwiseClone();
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            return Equals(obj as IAlarmMonitorDeviceEventType);
        }

        /// <inheritdoc/>
        public bool Equals(IAlarmMonitorDeviceEventType other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Different filter classes over the same event type are never equal, such as the
            // recognized-face and excluded-groups filters, which both use FaceIdentifiedEvent.
            if (GetType() != other.GetType())
            {
                return false;
            }

            return EventType == other.EventType;
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            var hash = 539060726 + EqualityComparer<System.Type>.Default.GetHashCode(EventType);
            // A null or empty Name leaves the hash based on EventType alone.
            if (string.IsNullOrEmpty(Name))
            {
                return hash;
            }

            return hash * 23 + Name.GetHashCode();
        }
    }
}
