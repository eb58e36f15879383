/*
 * Defines the event records that are serialized to JSON. Each concrete subclass sets the protected
 * Event string in its constructor, and that string is written as the "event" field, so readers
 * tell the kinds apart by name rather than by CLR type. The abstract LineEvent and AreaEvent add a
 * line or area number, while AbnormalEvent adds no members and only groups five kinds. JPEG byte
 * arrays and a few local flags are marked JsonIgnore and never reach the JSON.
 */
using Newtonsoft.Json;
using System;
using System.Drawing;

namespace TelreRex.Analytics.SDK.Types
{
    /// <summary>
    /// OptIn serialization writes only members marked JsonProperty, so a new property without that
    /// attribute is silently left out of the output.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class AnalyticsEvent
    {
        protected AnalyticsEvent() { }

        /// <summary>
        /// The setter is protected and is assigned only in subclass constructors, which gives each
        /// concrete type one fixed name, for example "LineCrossedIn" for LineCrossedInEvent.
        /// </summary>
        [JsonProperty("event")]
        public string Event { get; protected set; }

        [JsonProperty("channel")]
        public int ChannelID { get; set; }

        [JsonProperty("id")]
        public string ID { get; set; }

        [JsonProperty("object")]
        public string ObjectID { get; set; }

        [JsonProperty("timestamp")]
        public DateTime Timestamp { get; set; }

        [JsonProperty("scene")]
        public string SceneID { get; set; }

        [JsonProperty("image")]
        public string ImageID { get; set; }

        /// <summary>
        /// The raw JPEG bytes stay out of the JSON, and only the string ImageID and SceneID fields
        /// are serialized.
        /// </summary>
        [JsonIgnore]
        public byte[] ImageJpeg { get; set; }

        [JsonIgnore]
        public byte[] SceneImageJpeg { get; set; }

        /// <summary>
        /// Unless a caller sets it, the region is the rectangle at the origin with a width and
        /// height of 1.
        /// </summary>
        [JsonProperty("region")]
        public RectangleF Region { get; set; } = new RectangleF(0, 0, 1, 1);
    }

    public class MotionDetectedEvent : AnalyticsEvent
    {
        public MotionDetectedEvent()
        {
            Event = "MotionDetected";
        }

        /// <summary>
        /// Only motion events carry this value, so "intensity" appears only in their JSON.
        /// </summary>
        [JsonProperty("intensity")]
        public float Intensity { get; set; }
    }

    public class FireDetectedEvent : AnalyticsEvent
    {
        public FireDetectedEvent()
        {
            Event = "FireDetected";
        }
    }

    public class SmokeDetectedEvent : AnalyticsEvent
    {
        public SmokeDetectedEvent()
        {
            Event = "SmokeDetected";
        }
    }

    public class CounterInEvent : AnalyticsEvent
    {
        public CounterInEvent()
        {
            Event = "CounterIn";
        }
    }

    public class CounterOutEvent : AnalyticsEvent
    {
        public CounterOutEvent()
        {
            Event = "CounterOut";
        }
    }

    public class ObjectLeftEvent : AnalyticsEvent
    {
        public ObjectLeftEvent()
        {
            Event = "ObjectLeft";
        }
    }

    public class ObjectRemovedEvent : AnalyticsEvent
    {
        public ObjectRemovedEvent()
        {
            Event = "ObjectRemoved";
        }
    }

    /// <summary>
    /// The realtime and archive heat map events have no extra fields and differ only in their name
    /// strings, "HeatmapRealtime" and "HeatmapArchive".
    /// </summary>
    public class RealtimeHeatMapEvent : AnalyticsEvent
    {
        public RealtimeHeatMapEvent()
        {
            Event = "HeatmapRealtime";
        }
    }

    public class ArchiveHeatMapEvent : AnalyticsEvent
    {
        public ArchiveHeatMapEvent()
        {
            Event = "HeatmapArchive";
        }
    }

    /// <summary>
    /// Adds the "line" number that is shared by both line-crossing kinds, and those two subclasses
    /// differ only in their Event string.
    /// </summary>
    public abstract class LineEvent : AnalyticsEvent
    {
        protected LineEvent()
        {

        }

        [JsonProperty("line")]
        public int LineID { get; set; }
    }

    public class LineCrossedInEvent : LineEvent
    {
        public LineCrossedInEvent()
        {
            Event = "LineCrossedIn";
        }
    }

    public class LineCrossedOutEvent : LineEvent
    {
        public LineCrossedOutEvent()
        {
            Event = "LineCrossedOut";
        }
    }

    /// <summary>
    /// Adds the "area" number that is shared by the intrusion entered and exited events.
    /// </summary>
    public abstract class AreaEvent : AnalyticsEvent
    {
        protected AreaEvent()
        {

        }

        [JsonProperty("area")]
        public int AreaID { get; set; }
    }

    public class IntrusionEnteredEvent : AreaEvent
    {
        public IntrusionEnteredEvent()
        {
            Event = "IntrusionEntered";
        }
    }

    public class IntrusionExitedEvent : AreaEvent
    {
        public IntrusionExitedEvent()
        {
            Event = "IntrusionExited";
        }
    }

    /// <summary>
    /// The event name is "FaceDetected" even though the class name lacks the Event suffix.
    /// </summary>
    public class FaceDetection : AnalyticsEvent
    {
        public FaceDetection()
        {
            Event = "FaceDetected";
        }

        [JsonProperty("confidence")]
        public int Confidence { get; set; }

        /// <summary>
        /// Marked JsonIgnore, so this flag is only local state and never appears in the serialized
        /// event.
        /// </summary>
        [JsonIgnore]
        public bool ImageSended { get; set; }
    }

    /// <summary>
    /// Has no members of its own and exists only as a common base type for the defocus, lights,
    /// video loss and scene change events.
    /// </summary>
    public abstract class AbnormalEvent : AnalyticsEvent
    {
        protected AbnormalEvent()
        {

        }
    }

    public class DefocusedEvent : AbnormalEvent
    {
        public DefocusedEvent()
        {
            Event = "Defocused";
        }
    }

    public class LightsOffEvent : AbnormalEvent
    {
        public LightsOffEvent()
        {
            Event = "LightsOff";
        }
    }

    public class LightsOnEvent : AbnormalEvent
    {
        public LightsOnEvent()
        {
            Event = "LightsOn";
        }
    }

    public class LossOfVideoEvent : AbnormalEvent
    {
        public LossOfVideoEvent()
        {
            Event = "LossOfVideo";
        }
    }

    public class SceneChangedEvent : AbnormalEvent
    {
        public SceneChangedEvent()
        {
            Event = "SceneChanged";
        }
    }
}
