/*
 * Base for video-panel event-type markers: it ties a marker to one MarkerEvent type, matches
 * incoming events by that type, and provides value equality and cloning. Subclasses narrow Matches
 * with extra filters, while equality still looks only at the runtime class and EventType.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using TelreRex.Client.Models.Analytics;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;

namespace TelreRex.VideoPanel.VideoPanelEvents
{
    /// <summary>
    /// Событие видеоустройства
    /// </summary>
    /// <typeparam name="TEventType">Тип события</typeparam>
    [DataContract(Namespace = "")]
    internal abstract class VideoPanelDeviceEventType<TEventType> : NotifyObject, IVideoPanelDeviceEventType
        where TEventType: MarkerEvent
    {
        /// <inheritdoc />
        public Type EventType => typeof(TEventType);

        /// <inheritdoc />
        /// <remarks>
        /// Имя свойства не будет сериализовано,
        /// т.к. заполняется на основании типа события
        /// при отображении события
        /// </remarks>
        [IgnoreDataMember]
        public virtual string Name => EventTypeDefaultNames.GetName(typeof(TEventType));

        /// <inheritdoc />
        public virtual bool Matches(MarkerEvent markerEvent)
        {
            // Exact runtime-type comparison, so an event of a subclass of TEventType does not
            // match; a null markerEvent throws on GetType.
            return EventType == markerEvent.GetType();
        }

        /// <inheritdoc />
        public IVideoPanelDeviceEventType Clone()
        {
            // Shallow copy: reference fields such as a gesture Reaction stay shared with the
            // original.
            return (VideoPanelDeviceEventType<TEventType>)MemberwiseClone();
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            return Equals(obj as IVideoPanelDeviceEventType);
        }
                
        /// <inheritdoc />
        public bool Equals(IVideoPanelDeviceEventType other)
        {
            // The cast to object keeps the null test from going through any user-defined ==
            // operator.
            if ((object)other is null) 
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // The runtime class must agree; filter fields such as Number are not compared, so two
            // car-number markers with different numbers are equal.
            if (this.GetType() != other.GetType() )
            {
                return false;
            }

            return EventType == other.EventType;
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            int hashCode = 539060726;
            hashCode += EqualityComparer<Type>.Default.GetHashCode(EventType);
            // Name joins the hash only when it is non-empty; a type with an empty Name hashes to
            // the seed plus the EventType hash alone.
            if (!string.IsNullOrEmpty(Name))
            {
                hashCode = hashCode*23 + Name.GetHashCode();
            }

            return hashCode;
        }
    }
}
