/*
 * Models events built from other events. CompoundEvent holds the id, Event name, alarm condition
 * and channel groups. GestureConditionEvent adds a gesture plus references to the gesture and
 * person events that met the condition, each given as an id and a timestamp.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TelreRex.Analytics.SDK
{
    public class GestureConditionEvent : CompoundEvent
    {        
        [JsonProperty("gesture")]
        public PersonGesture Gesture { get; set; }

        [JsonProperty("gesture_event")]
        public TriggerConditionEvent GestureEvent { get; set; }

        [JsonProperty("person_event")]
        public TriggerConditionEvent FaceEvent { get; set; }
        
        public GestureConditionEvent()
        {
            Event = "GestureConditionEvent";
        }
    }

    public abstract class CompoundEvent
    {
        public const string EventTypeJsonPropertyName = "event";

        [JsonProperty("id")]
        public string ID { get; set; }

        /// <summary>
        /// Protected setter: only subclass constructors assign the name. EventTypeJsonPropertyName
        /// repeats this key.
        /// </summary>
        [JsonProperty("event")]
        public string Event { get; protected set; }
        
        [JsonProperty("condition")]
        public AlarmConditionDescription Condition { get; set; }

        [JsonProperty("channels_groups")]
        public IReadOnlyList<string> TriggeredChannelsGroups { get; set; }
    }

    public class TriggerConditionEvent
    {
        /// <summary>
        /// The only constructor, so Json.NET calls it and matches the id and timestamp parameters
        /// to the JSON keys of the same names.
        /// </summary>
        public TriggerConditionEvent(string id, DateTime timestamp)
        {
            ID = id;
            Timestamp = timestamp;
        }

        [JsonProperty("id")]
        public string ID { get; set; }

        [JsonProperty("timestamp")]
        public DateTime Timestamp { get; set; }
    }
}
