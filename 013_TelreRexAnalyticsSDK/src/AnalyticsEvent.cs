/*
 * Models analytics events as JSON payloads for Newtonsoft.Json. An abstract base holds the fields
 * every event shares, and intermediate abstract bases add a line, area, confidence or speed field.
 * Each concrete subclass only sets the event name in its constructor, and that name becomes the
 * "event" value. Optional fields use DefaultValueHandling.Ignore, so they are left out while null
 * or at their default. Binary payloads travel as EventData, a content type plus bytes. ImageData
 * copies an event's scene and object images, which the event itself never writes, into a separate
 * shape.
 */
using System;
using System.Drawing;
using Newtonsoft.Json;

namespace TelreRex.Analytics.SDK;

/// <summary>
/// With opt-in serialization only members carrying JsonProperty are written, so a property added
/// without that attribute stays out of the JSON.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public abstract class AnalyticsEvent
{
    /// <summary>
    /// Set only by subclass constructors. The written name does not always match the class name:
    /// the sabotage class writes "Sabotaged", and the realtime heat map class writes
    /// "HeatmapRealtime".
    /// </summary>
    [JsonProperty("event")]
    public string Event { get; protected set; }

    [JsonProperty("channel")]
    public int ChannelID { get; set; }
    
    [JsonProperty("channel_uuid", DefaultValueHandling = DefaultValueHandling.Ignore)]
    public string ChannelUuid { get; set; }

    [JsonProperty("id")]
    public string ID { get; set; }

    /// <summary>
    /// Kept out of the JSON entirely; it exists only on the .NET object.
    /// </summary>
    [JsonIgnore]
    public bool IsTest { get; set; }
    
    [JsonProperty("object", DefaultValueHandling = DefaultValueHandling.Ignore)]
    public string ObjectID { get; set; }

    /// <summary>
    /// Omitted when equal to the enum's zero value, so that member is never written explicitly.
    /// </summary>
    [JsonProperty("class_type", DefaultValueHandling = DefaultValueHandling.Ignore)]
    public ObjectClassType ClassType { get; set; }

    /// <summary>
    /// Nullable, so a missing confidence (null, omitted) stays distinct from a confidence of 0,
    /// which is written.
    /// </summary>
    [JsonProperty("class_confidence", DefaultValueHandling = DefaultValueHandling.Ignore)]
    public float? ClassConfidence { get; set; }

    /// <summary>
    /// Always written, even when left at DateTime's default value.
    /// </summary>
    [JsonProperty("timestamp")]
    public DateTime Timestamp { get; set; }

    [JsonProperty("stored_image", DefaultValueHandling = DefaultValueHandling.Ignore)]
    public EventData StoredImage { get; set; }
    
    [JsonProperty("stored_detail_image", DefaultValueHandling = DefaultValueHandling.Ignore)]
    public EventData StoredDetailImage { get; set; }

    [JsonProperty("scene", DefaultValueHandling = DefaultValueHandling.Ignore)]
    public string SceneID { get; set; }
    
    [JsonProperty("image", DefaultValueHandling = DefaultValueHandling.Ignore)]
    public string ImageID { get; set; }

    /// <summary>
    /// Has no Ignore handling, so it is always written. It defaults to a rectangle at the origin
    /// with width and height 1 rather than an empty one.
    /// </summary>
    [JsonProperty("region")]
    public RectangleF Region { get; set; } = new(0, 0, 1, 1);
    
    /// <summary>
    /// Object and Scene never appear in the event JSON; ImageData carries them instead.
    /// </summary>
    [JsonIgnore]
    public EventData Object { get; set; } = null;
    
    [JsonIgnore]
    public EventData Scene { get; set; } = null;
}

/// <summary>
/// Reads the event once in its constructor and exposes get-only properties. Later changes to the
/// event's fields do not reach an instance that already exists.
/// </summary>
public class ImageData
{
    [JsonProperty("scene_id")]
    public string SceneID { get; }

    [JsonProperty("scene")]
    public EventData Scene { get; }

    [JsonProperty("object_id")]
    public string ObjectID { get; }

    [JsonProperty("object")]
    public EventData Object { get; }

    public ImageData(AnalyticsEvent ev) {
        SceneID = ev.SceneID;
        Scene = ev.Scene;
        // The object_id field is taken from the event's ImageID property.
        ObjectID = ev.ImageID;
        Object = ev.Object;
    }
}

/// <summary>
/// Newtonsoft writes the byte array in Content as a base64 string.
/// </summary>
public class EventData
{
    /// <summary>
    /// The only settable member; both factories leave it null.
    /// </summary>
    [JsonProperty("id")]
    public string Id { get; set; }

    [JsonProperty("content_type")]
    public string ContentType { get; }

    [JsonProperty("content")]
    public byte[] Content { get; }

    /// <summary>
    /// Private, so outside code creates instances only through Jpeg and Heatmap, while the
    /// attribute lets the serializer use this constructor when reading JSON.
    /// </summary>
    [JsonConstructor]
    EventData(string contentType, byte[] content) {
        // A null content type or null content throws ArgumentNullException.
        ContentType = contentType ?? throw new ArgumentNullException(nameof(contentType));
        Content = content ?? throw new ArgumentNullException(nameof(content));
    }

    /// <summary>
    /// Stores the given array reference as is, so later writes to that array show through Content.
    /// </summary>
    public static EventData Jpeg(byte[] content) => new("image/jpeg", content);
    public static EventData Heatmap(byte[] content) => new("application/x-heatmap", content);
}

public class MotionDetectedEvent : AnalyticsEvent
{
    [JsonProperty("intensity")]
    public float Intensity { get; set; }

    public MotionDetectedEvent() {
        Event = "MotionDetected";
    }
}

public class FireDetectedEvent : AnalyticsEvent
{
    public FireDetectedEvent() {
        Event = "FireDetected";
    }
}

public class SmokeDetectedEvent : AnalyticsEvent
{
    public SmokeDetectedEvent() {
        Event = "SmokeDetected";
    }
}

public class LoudSoundDetectedEvent : AnalyticsEvent
{
    public LoudSoundDetectedEvent() {
        Event = "LoudSoundDetected";
    }
}

public class CounterInEvent : AnalyticsEvent
{
    public CounterInEvent() {
        Event = "CounterIn";
    }
}

public class CounterOutEvent : AnalyticsEvent
{
    public CounterOutEvent() {
        Event = "CounterOut";
    }
}

public class ObjectLeftEvent : AnalyticsEvent
{
    public ObjectLeftEvent() {
        Event = "ObjectLeft";
    }
}

public class ObjectRemovedEvent : AnalyticsEvent
{
    public ObjectRemovedEvent() {
        Event = "ObjectRemoved";
    }
}

public class RealtimeHeatMapEvent : AnalyticsEvent
{
    public RealtimeHeatMapEvent() {
        Event = "HeatmapRealtime";
    }
}

public class ArchiveHeatMapEvent : AnalyticsEvent
{
    public ArchiveHeatMapEvent() {
        Event = "HeatmapArchive";
    }
}

/// <summary>
/// The line id has no Ignore handling, so a 0 is written when it is unset.
/// </summary>
public abstract class LineEvent : AnalyticsEvent
{
    [JsonProperty("line")]
    public int LineID { get; set; }
}

public class LineCrossedInEvent : LineEvent
{
    public LineCrossedInEvent() {
        Event = "LineCrossedIn";
    }
}

public class LineCrossedOutEvent : LineEvent
{
    public LineCrossedOutEvent() {
        Event = "LineCrossedOut";
    }
}

public abstract class AreaEvent : AnalyticsEvent
{
    [JsonProperty("area")]
    public int AreaID { get; set; }
}

public class IntrusionEnteredEvent : AreaEvent
{
    public IntrusionEnteredEvent() {
        Event = "IntrusionEntered";
    }
}

public class IntrusionExitedEvent : AreaEvent
{
    public IntrusionExitedEvent() {
        Event = "IntrusionExited";
    }
}

/// <summary>
/// None of these fields is omitted, so match and attempted are written even at 0 and false.
/// </summary>
public class FaceRecognitionData
{
    [JsonProperty("id")]
    public string PersonID { get; set; }

    [JsonProperty("match")]
    public int Match { get; set; }

    [JsonProperty("attempted")]
    public bool Attempted { get; set; }
}

/// <summary>
/// Confidence is always written; recognition, estimation and attributes are left out while null.
/// </summary>
public class FaceDetectedEvent : AnalyticsEvent
{
    [JsonProperty("confidence")]
    public int Confidence { get; set; }

    [JsonProperty("recognition", DefaultValueHandling = DefaultValueHandling.Ignore)]
    public FaceRecognitionData Recognition { get; set; }

    [JsonProperty("estimation", DefaultValueHandling = DefaultValueHandling.Ignore)]
    public FaceEstimationData Estimation { get; set; }
    
    [JsonProperty("attributes", DefaultValueHandling = DefaultValueHandling.Ignore)]
    public FaceAttributesData Attributes { get; set; }

    public FaceDetectedEvent() {
        Event = "FaceDetected";
    }
}

/// <summary>
/// Each subclass below differs only in the event name it sets.
/// </summary>
public abstract class ParticularClassObjectDetectedEvent : AnalyticsEvent
{
    [JsonProperty("confidence")]
    public int Confidence { get; set; }
}

public class HumanDetectedEvent : ParticularClassObjectDetectedEvent
{
    public HumanDetectedEvent() {
        Event = "HumanDetected";
    }
}

public class VehicleDetectedEvent : ParticularClassObjectDetectedEvent
{
    public VehicleDetectedEvent() {
        Event = "VehicleDetected";
    }
}

public class MotobikeDetectedEvent : ParticularClassObjectDetectedEvent
{
    public MotobikeDetectedEvent() {
        Event = "MotobikeDetected";
    }
}

public class BicycleDetectedEvent : ParticularClassObjectDetectedEvent
{
    public BicycleDetectedEvent() {
        Event = "BicycleDetected";
    }
}

public class BusDetectedEvent : ParticularClassObjectDetectedEvent
{
    public BusDetectedEvent() {
        Event = "BusDetected";
    }
}

public class TrainDetectedEvent : ParticularClassObjectDetectedEvent
{
    public TrainDetectedEvent() {
        Event = "TrainDetected";
    }
}

public class PetDetectedEvent : ParticularClassObjectDetectedEvent
{
    public PetDetectedEvent() {
        Event = "PetDetected";
    }
}

public class BirdDetectedEvent : ParticularClassObjectDetectedEvent
{
    public BirdDetectedEvent() {
        Event = "BirdDetected";
    }
}

public class StockDetectedEvent : ParticularClassObjectDetectedEvent
{
    public StockDetectedEvent() {
        Event = "StockDetected";
    }
}

public class AirplaneDetectedEvent : ParticularClassObjectDetectedEvent
{
    public AirplaneDetectedEvent() {
        Event = "AirplaneDetected";
    }
}

public class WeaponDetectedEvent : ParticularClassObjectDetectedEvent
{
    public WeaponDetectedEvent() {
        Event = "WeaponDetected";
    }
}

public class FaceAttributesData
{
    [JsonProperty("mask")]
    public Maybe Mask { get; set; }
}

/// <summary>
/// All three values are written whenever the estimation object itself is present.
/// </summary>
public class FaceEstimationData
{
    [JsonProperty("age")]
    public float Age { get; set; }

    [JsonProperty("gender")]
    public Gender Gender { get; set; }

    [JsonProperty("emotion")]
    public Emotion Emotion { get; set; }
}

/// <summary>
/// Adds no fields. It only groups the events below, the speed events included, under one base type.
/// </summary>
public abstract class AbnormalEvent : AnalyticsEvent
{
}

public class DefocusedEvent : AbnormalEvent
{
    public DefocusedEvent() {
        Event = "Defocused";
    }
}

public class FlashedEvent : AbnormalEvent
{
    public FlashedEvent() {
        Event = "Flashed";
    }
}

public class DarkenedEvent : AbnormalEvent
{
    public DarkenedEvent() {
        Event = "Darkened";
    }
}

public class LightsOffEvent : AbnormalEvent
{
    public LightsOffEvent() {
        Event = "LightsOff";
    }
}

public class LightsOnEvent : AbnormalEvent
{
    public LightsOnEvent() {
        Event = "LightsOn";
    }
}

public class LossOfVideoEvent : AbnormalEvent
{
    public LossOfVideoEvent() {
        Event = "LossOfVideo";
    }
}

public class SceneChangedEvent : AbnormalEvent
{
    public SceneChangedEvent() {
        Event = "SceneChanged";
    }
}

public class SabotageDetectedEvent : AbnormalEvent
{
    public SabotageDetectedEvent() {
        Event = "Sabotaged";
    }
}

public class LowSpeedEvent : SpeedEvent
{
    public LowSpeedEvent() {
        Event = "LowSpeed";
    }
}

public class HighSpeedEvent : SpeedEvent
{
    public HighSpeedEvent() {
        Event = "HighSpeed";
    }
}

/// <summary>
/// Adds a speed value that is always written; its two subclasses set LowSpeed or HighSpeed.
/// </summary>
public abstract class SpeedEvent : AbnormalEvent
{
    [JsonProperty("speed")]
    public float Speed { get; set; }
}

public class WrongDirectionEvent : AbnormalEvent
{
    public WrongDirectionEvent() {
        Event = "WrongDirection";
    }
}

/// <summary>
/// These appeared and disappeared events derive straight from AnalyticsEvent and carry no
/// confidence field, unlike the detected-object classes.
/// </summary>
public class FaceAppearedEvent : AnalyticsEvent
{
    public FaceAppearedEvent() {
        Event = "FaceAppeared";
    }
}

public class FaceDisappearedEvent : AnalyticsEvent
{
    public FaceDisappearedEvent() {
        Event = "FaceDisappeared";
    }
}

public class HumanAppearedEvent : AnalyticsEvent
{
    public HumanAppearedEvent() {
        Event = "HumanAppeared";
    }
}

public class VehicleAppearedEvent : AnalyticsEvent
{
    public VehicleAppearedEvent() {
        Event = "VehicleAppeared";
    }
}
