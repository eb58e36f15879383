/*
 * Declares analytics event types, each a subclass of AnalyticsEvent whose constructor sets the
 * Event string that names it on the wire. Intermediate bases group events by the extra data they
 * carry: confidence for protective equipment and found items, a zone for safety and activity
 * events, a float value for 3D limits, count, colour and shape for object limits, and number text,
 * direction and speed for number events. A subclass adds nothing beyond its string unless it
 * declares its own properties, so a new event type needs a new subclass with its own constructor
 * string.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Newtonsoft.Json;

namespace TelreRex.Analytics.SDK
{
    /// <summary>
    /// Event strings do not follow the class names by one rule. Here the "Event" suffix is dropped,
    /// while some later types keep it, so each string must be copied exactly as written; changing
    /// one changes the value other code receives.
    /// </summary>
    public class VehicleDisappearedEvent : AnalyticsEvent
    {
        public VehicleDisappearedEvent()
        {
            Event = "VehicleDisappeared";
        }
    }

    /// <summary>
    /// The Appeared and Disappeared classes come in pairs per object kind and differ only in their
    /// Event string. None adds a property, so all detail comes from the AnalyticsEvent base.
    /// </summary>
    public class MotobikeAppearedEvent : AnalyticsEvent
    {
        public MotobikeAppearedEvent()
        {
            Event = "MotobikeAppeared";
        }
    }

    public class MotobikeDisappearedEvent : AnalyticsEvent
    {
        public MotobikeDisappearedEvent()
        {
            Event = "MotobikeDisappeared";
        }
    }

    public class BicycleAppearedEvent : AnalyticsEvent
    {
        public BicycleAppearedEvent()
        {
            Event = "BicycleAppeared";
        }
    }

    public class BicycleDisappearedEvent : AnalyticsEvent
    {
        public BicycleDisappearedEvent()
        {
            Event = "BicycleDisappeared";
        }
    }

    public class BusAppearedEvent : AnalyticsEvent
    {
        public BusAppearedEvent()
        {
            Event = "BusAppeared";
        }
    }

    public class BusDisappearedEvent : AnalyticsEvent
    {
        public BusDisappearedEvent()
        {
            Event = "BusDisappeared";
        }
    }

    public class TrainAppearedEvent : AnalyticsEvent
    {
        public TrainAppearedEvent()
        {
            Event = "TrainAppeared";
        }
    }

    public class TrainDisappearedEvent : AnalyticsEvent
    {
        public TrainDisappearedEvent()
        {
            Event = "TrainDisappeared";
        }
    }

    public class PetAppearedEvent : AnalyticsEvent
    {
        public PetAppearedEvent()
        {
            Event = "PetAppeared";
        }
    }

    public class PetDisappearedEvent : AnalyticsEvent
    {
        public PetDisappearedEvent()
        {
            Event = "PetDisappeared";
        }
    }

    public class BirdAppearedEvent : AnalyticsEvent
    {
        public BirdAppearedEvent()
        {
            Event = "BirdAppeared";
        }
    }

    public class BirdDisappearedEvent : AnalyticsEvent
    {
        public BirdDisappearedEvent()
        {
            Event = "BirdDisappeared";
        }
    }

    public class StockAppearedEvent : AnalyticsEvent
    {
        public StockAppearedEvent()
        {
            Event = "StockAppeared";
        }
    }

    public class StockDisappearedEvent : AnalyticsEvent
    {
        public StockDisappearedEvent()
        {
            Event = "StockDisappeared";
        }
    }

    public class AirplaneAppearedEvent : AnalyticsEvent
    {
        public AirplaneAppearedEvent()
        {
            Event = "AirplaneAppeared";
        }
    }

    public class AirplaneDisappearedEvent : AnalyticsEvent
    {
        public AirplaneDisappearedEvent()
        {
            Event = "AirplaneDisappeared";
        }
    }

    /// <summary>
    /// Confidence here is an int, unlike the nullable float confidences of the equipment and item
    /// bases, so the same "confidence" key carries different number types depending on the event.
    /// </summary>
    public class ObjectDetectedEvent : AnalyticsEvent
    {
        [JsonProperty("confidence")] public int Confidence { get; set; }

        public ObjectDetectedEvent()
        {
            Event = "ObjectDetected";
        }
    }

    public class ObjectAppearedEvent : AnalyticsEvent
    {
        public ObjectAppearedEvent()
        {
            Event = "ObjectAppeared";
        }
    }

    public class ObjectDisappearedEvent : AnalyticsEvent
    {
        public ObjectDisappearedEvent()
        {
            Event = "ObjectDisappeared";
        }
    }

    public class WeaponAppearedEvent : AnalyticsEvent
    {
        public WeaponAppearedEvent()
        {
            Event = "WeaponAppeared";
        }
    }

    public class WeaponDisappearedEvent : AnalyticsEvent
    {
        public WeaponDisappearedEvent()
        {
            Event = "WeaponDisappeared";
        }
    }

    public class FaceIdentifiedEvent : AnalyticsEvent
    {
        [JsonProperty("person")] public string PersonID { get; set; }
        /// <summary>
        /// Starts as an empty list, so a newly constructed event has a non-null Groups until
        /// something assigns one. With default settings, Json.NET adds the items it reads into this
        /// existing list.
        /// </summary>
        [JsonProperty("groups")] public List<string> Groups { get; set; } = new List<string>();

        public FaceIdentifiedEvent()
        {
            Event = "FaceIdentified";
        }
    }

    public class FaceNotIdentifiedEvent : AnalyticsEvent
    {
        public FaceNotIdentifiedEvent()
        {
            Event = "FaceNotIdentified";
        }
    }

    public class FaceHiddenEvent : AnalyticsEvent
    {
        public FaceHiddenEvent()
        {
            Event = "FaceHidden";
        }
    }

    public class FakeFaceDetectedEvent : AnalyticsEvent
    {
        public FakeFaceDetectedEvent()
        {
            Event = "FakeFaceDetected";
        }
    }

    public class SmokingDetectedEvent : AnalyticsEvent
    {
        public SmokingDetectedEvent()
        {
            Event = "SmokingDetected";
        }
    }

    /// <summary>
    /// Not abstract, and sets no Event itself; the six Min/Max subclasses below each set their own
    /// string. Value is one float field used for volume, area and height alike, and only the
    /// subclass type tells which quantity it is.
    /// </summary>
    public class Data3DViolatedEvent : AnalyticsEvent
    {
        [JsonProperty("value")] public float Value { get; set; }
    }

    public class MaxVolumeViolatedEvent : Data3DViolatedEvent
    {
        public MaxVolumeViolatedEvent()
        {
            Event = "MaxVolumeViolated";
        }
    }

    public class MinVolumeViolatedEvent : Data3DViolatedEvent
    {
        public MinVolumeViolatedEvent()
        {
            Event = "MinVolumeViolated";
        }
    }

    public class MaxAreaViolatedEvent : Data3DViolatedEvent
    {
        public MaxAreaViolatedEvent()
        {
            Event = "MaxAreaViolated";
        }
    }

    public class MinAreaViolatedEvent : Data3DViolatedEvent
    {
        public MinAreaViolatedEvent()
        {
            Event = "MinAreaViolated";
        }
    }

    public class MaxHeightViolatedEvent : Data3DViolatedEvent
    {
        public MaxHeightViolatedEvent()
        {
            Event = "MaxHeightViolated";
        }
    }

    public class MinHeightViolatedEvent : Data3DViolatedEvent
    {
        public MinHeightViolatedEvent()
        {
            Event = "MinHeightViolated";
        }
    }

    /// <summary>
    /// Like Data3DViolatedEvent, this base sets no Event; GestureReactionEvent is the subclass that
    /// names it.
    /// </summary>
    public class ReactionEvent : AnalyticsEvent
    {
        [JsonProperty("reaction")] public ReactionKind Reaction { get; set; }
    }

    public class GestureReactionEvent : ReactionEvent
    {
        public GestureReactionEvent()
        {
            Event = "GestureReaction";
        }
    }

    public class PoseDetectedEvent : AnalyticsEvent
    {
        [JsonProperty("pose")] public PersonPose Pose { get; set; }
        /// <summary>
        /// Nullable, so an event may carry a pose with no confidence; under default settings
        /// Json.NET writes null for it.
        /// </summary>
        [JsonProperty("pose_confidence")] public float? PoseConfidence { get; set; }

        public PoseDetectedEvent()
        {
            Event = "PoseDetected";
        }
    }

    public class HumanLoiteringEvent : AnalyticsEvent
    {
        [JsonProperty("area")] public int AreaID { get; set; }
        /// <summary>
        /// A TimeSpan, which Json.NET writes by default as a string; for example, 90 seconds
        /// becomes "00:01:30".
        /// </summary>
        [JsonProperty("time")] public TimeSpan LoiteringTime { get; set; }

        public HumanLoiteringEvent()
        {
            Event = "HumanLoitering";
        }
    }

    /// <summary>
    /// Abstract holder of the nullable "confidence" shared by the ten No...Detected subclasses
    /// below. NoFaceMaskEvent, NoHardhatEvent and the coverall events further down derive straight
    /// from AnalyticsEvent and so have no confidence property.
    /// </summary>
    public abstract class NoProtectiveEquipmentEvent : AnalyticsEvent
    {
        [JsonProperty("confidence")] public float? NoEquipmentConfidence { get; set; }
    }

    public class NoGlassesDetectedEvent : NoProtectiveEquipmentEvent
    {
        public NoGlassesDetectedEvent()
        {
            Event = "NoGlassesDetected";
        }
    }

    public class NoRespiratorDetectedEvent : NoProtectiveEquipmentEvent
    {
        public NoRespiratorDetectedEvent()
        {
            Event = "NoRespiratorDetected";
        }
    }

    public class NoGlovesDetectedEvent : NoProtectiveEquipmentEvent
    {
        public NoGlovesDetectedEvent()
        {
            Event = "NoGlovesDetected";
        }
    }

    public class NoBootsDetectedEvent : NoProtectiveEquipmentEvent
    {
        public NoBootsDetectedEvent()
        {
            Event = "NoBootsDetected";
        }
    }

    public class NoGasMaskDetectedEvent : NoProtectiveEquipmentEvent
    {
        public NoGasMaskDetectedEvent()
        {
            Event = "NoGasMaskDetected";
        }
    }

    public class NoBabushkaDetectedEvent : NoProtectiveEquipmentEvent
    {
        public NoBabushkaDetectedEvent()
        {
            Event = "NoBabushkaDetected";
        }
    }

    public class NoHeadphonesDetectedEvent : NoProtectiveEquipmentEvent
    {
        public NoHeadphonesDetectedEvent()
        {
            Event = "NoHeadphonesDetected";
        }
    }

    public class NoHelmetDetectedEvent : NoProtectiveEquipmentEvent
    {
        public NoHelmetDetectedEvent()
        {
            Event = "NoHelmetDetected";
        }
    }

    public class NoSafetyRopeDetectedEvent : NoProtectiveEquipmentEvent
    {
        public NoSafetyRopeDetectedEvent()
        {
            Event = "NoSafetyRopeDetected";
        }
    }

    public class NoCapDetectedEvent : NoProtectiveEquipmentEvent
    {
        public NoCapDetectedEvent()
        {
            Event = "NoCapDetected";
        }
    }

    /// <summary>
    /// Follows the same pattern as the equipment base, but its subclasses keep the "Event" suffix
    /// in their strings, for example "PhoneFoundEvent".
    /// </summary>
    public abstract class ItemFoundEvent : AnalyticsEvent
    {
        [JsonProperty("confidence")] public float? ItemConfidence { get; set; }
    }

    public class PhoneFoundEvent : ItemFoundEvent
    {
        public PhoneFoundEvent()
        {
            Event = "PhoneFoundEvent";
        }
    }

    public class KnifeFoundEvent : ItemFoundEvent
    {
        public KnifeFoundEvent()
        {
            Event = "KnifeFoundEvent";
        }
    }

    public class GunFoundEvent : ItemFoundEvent
    {
        public GunFoundEvent()
        {
            Event = "GunFoundEvent";
        }
    }

    public class StickFoundEvent : ItemFoundEvent
    {
        public StickFoundEvent()
        {
            Event = "StickFoundEvent";
        }
    }

    public class ShockerFoundEvent : ItemFoundEvent
    {
        public ShockerFoundEvent()
        {
            Event = "ShockerFoundEvent";
        }
    }

    public class SprayFoundEvent : ItemFoundEvent
    {
        public SprayFoundEvent()
        {
            Event = "SprayFoundEvent";
        }
    }

    public class BackpackFoundEvent : ItemFoundEvent
    {
        public BackpackFoundEvent()
        {
            Event = "BackpackFoundEvent";
        }
    }

    /// <summary>
    /// SafetyEvent and ActivityEvent both write ZoneID under the "zone" key, but they are separate
    /// bases, so code that needs a zone from either must handle both types.
    /// </summary>
    public abstract class SafetyEvent : AnalyticsEvent
    {
        [JsonProperty("zone")] public int ZoneID { get; set; }
    }

    public class ArmUnsafeEvent : SafetyEvent
    {
        public ArmUnsafeEvent()
        {
            Event = "ArmUnsafeEvent";
        }
    }

    public class LegUnsafeEvent : SafetyEvent
    {
        public LegUnsafeEvent()
        {
            Event = "LegUnsafeEvent";
        }
    }

    public class HeadUnsafeEvent : SafetyEvent
    {
        public HeadUnsafeEvent()
        {
            Event = "HeadUnsafeEvent";
        }
    }

    public class BodyUnsafeEvent : SafetyEvent
    {
        public BodyUnsafeEvent()
        {
            Event = "BodyUnsafeEvent";
        }
    }

    /// <summary>
    /// Carries no zone, unlike the safety and activity events around it.
    /// </summary>
    public class ShiftDetectedEvent : AnalyticsEvent
    {
        public ShiftDetectedEvent()
        {
            Event = "ShiftDetectedEvent";
        }
    }

    public abstract class ActivityEvent : AnalyticsEvent
    {
        [JsonProperty("zone")] public int ZoneID { get; set; }

        /// <summary>
        /// Protected and empty: only subclasses such as the zone, device and archive events create
        /// instances, and each of them sets its own Event.
        /// </summary>
        protected ActivityEvent()
        {
        }
    }

    public class ZoneInactiveEvent : ActivityEvent
    {
        public ZoneInactiveEvent()
        {
            Event = "ZoneInactive";
        }
    }

    public class ZoneActiveEvent : ActivityEvent
    {
        public ZoneActiveEvent()
        {
            Event = "ZoneActive";
        }
    }

    /// <summary>
    /// The obstacle events derive straight from AnalyticsEvent, so despite sitting among the zone
    /// events they carry no "zone" key.
    /// </summary>
    public class ObstacleAppearedEvent : AnalyticsEvent
    {
        public ObstacleAppearedEvent()
        {
            Event = "ObstacleAppeared";
        }
    }

    public class ObstacleDisappearedEvent : AnalyticsEvent
    {
        public ObstacleDisappearedEvent()
        {
            Event = "ObstacleDisappeared";
        }
    }

    public class DeviceActivatedEvent : ActivityEvent
    {
        public DeviceActivatedEvent()
        {
            Event = "DeviceActivated";
        }
    }

    public class DeviceInactivatedEvent : ActivityEvent
    {
        public DeviceInactivatedEvent()
        {
            Event = "DeviceInactivated";
        }
    }

    /// <summary>
    /// The string ends in "Detected" rather than matching the class name; HumanInDangerEvent below
    /// does the same.
    /// </summary>
    public class NoFaceMaskEvent : AnalyticsEvent
    {
        public NoFaceMaskEvent()
        {
            Event = "NoFaceMaskDetected";
        }
    }

    public class NoHardhatEvent : AnalyticsEvent
    {
        public NoHardhatEvent()
        {
            Event = "NoHardhatEvent";
        }
    }

    public class NoTopCoverallsEvent : AnalyticsEvent
    {
        public NoTopCoverallsEvent()
        {
            Event = "NoTopCoverallsEvent";
        }
    }

    public class NoBottomCoverallsEvent : AnalyticsEvent
    {
        public NoBottomCoverallsEvent()
        {
            Event = "NoBottomCoverallsEvent";
        }
    }

    public class HumanInDangerEvent : AnalyticsEvent
    {
        public HumanInDangerEvent()
        {
            Event = "HumanInDangerDetected";
        }
    }

    public abstract class ObjectViolatedEvent : AnalyticsEvent
    {
        /// <summary>
        /// Nullable System.Drawing.Color, so an event can leave the colour unset; ObjectWeight is
        /// likewise nullable, unlike ObjectCount.
        /// </summary>
        [JsonProperty("color")] public Color? Color { get; set; }

        [JsonProperty("count")] public int ObjectCount { get; set; }

        [JsonProperty("shape")] public Shape Shape { get; set; }

        [JsonProperty("weight")] public float? ObjectWeight { get; set; }

        protected ObjectViolatedEvent()
        {
        }
    }

    /// <summary>
    /// The Min and Max object events share every field through the base and differ only in their
    /// Event string.
    /// </summary>
    public class MinObjectViolatedEvent : ObjectViolatedEvent
    {
        public MinObjectViolatedEvent()
        {
            Event = "MinObjectViolated";
        }
    }

    /// <summary>
    /// Abstract base for MinClassViolatedEvent and MaxClassViolatedEvent, which appear after
    /// MaxObjectViolatedEvent. It keeps an int Value and a TrackingTime span, with no colour, shape
    /// or count fields.
    /// </summary>
    public abstract class ClassViolatedEvent : AnalyticsEvent
    {
        [JsonProperty("value")] public int Value { get; set; }

        [JsonProperty("tracking_time")] public TimeSpan TrackingTime { get; set; }
    }

    public class MaxObjectViolatedEvent : ObjectViolatedEvent
    {
        public MaxObjectViolatedEvent()
        {
            Event = "MaxObjectViolated";
        }
    }

    public class MinClassViolatedEvent : ClassViolatedEvent
    {
        public MinClassViolatedEvent()
        {
            Event = "MinClassViolated";
        }
    }

    public class MaxClassViolatedEvent : ClassViolatedEvent
    {
        public MaxClassViolatedEvent()
        {
            Event = "MaxClassViolated";
        }
    }

    /// <summary>
    /// Derives from ActivityEvent, so it also carries the "zone" key.
    /// </summary>
    public class ActivityArchiveEvent : ActivityEvent
    {
        public ActivityArchiveEvent()
        {
            Event = "ActivityArchive";
        }
    }

    /// <summary>
    /// Abstract base for recognized-number events. Number is the text, NumberID is a separate
    /// string id, Confidence is an int, and Speed is a float whose unit is not fixed here.
    /// </summary>
    public abstract class NumberEvent : AnalyticsEvent
    {
        [JsonProperty("number")] public string Number { get; set; }

        [JsonProperty("number_id")] public string NumberID { get; set; }

        [JsonProperty("confidence")] public int Confidence { get; set; }

        [JsonProperty("direction")] public MovingDirection Direction { get; set; }

        [JsonProperty("speed")] public float Speed { get; set; }
    }

    // вагонные номера железной дороги
    public class WagonNumberRecognizedEvent : NumberEvent
    {
        [JsonProperty("wagon_type")] public WagonNumberType WagonType { get; set; }

        [JsonProperty("state")] public NumberRecognitionState State { get; set; }

        /// <summary>
        /// Serialized under the short key "modified", so the JSON name differs from the property
        /// name WasModified.
        /// </summary>
        [JsonProperty("modified")] public bool WasModified { get; set; }

        public WagonNumberRecognizedEvent()
        {
            Event = "WagonNumberRecognized";
        }
    }

    public abstract class CodeRecognizedEventBase : AnalyticsEvent
    {
        [JsonProperty("text")] public string Text { get; set; }

        /// <summary>
        /// IsRecognized and IsNotFound are separate bools with no rule linking them here, so both
        /// can be true or both false.
        /// </summary>
        [JsonProperty("is_recognized")] public bool IsRecognized { get; set; }

        [JsonProperty("is_not_found")] public bool IsNotFound { get; set; }
    }

    /// <summary>
    /// Adds an int Confidence to the shared text and flags; QrVerificationEvent below adds nothing
    /// to them.
    /// </summary>
    public class CodeRecognizedEvent : CodeRecognizedEventBase
    {
        [JsonProperty("confidence")] public int Confidence { get; set; }

        public CodeRecognizedEvent()
        {
            Event = "CodeRecognized";
        }
    }

    public class QrVerificationEvent : CodeRecognizedEventBase
    {
        public QrVerificationEvent()
        {
            Event = "QrVerification";
        }
    }

    /// <summary>
    /// Uses the same Event string as CodeRecognizedEvent, so that value alone does not tell the two
    /// types apart; unlike that type, this one has no confidence field.
    /// </summary>
    public class CodeNotFoundEvent : CodeRecognizedEventBase
    {
        public CodeNotFoundEvent()
        {
            Event = "CodeRecognized";
        }
    }

    /// <summary>
    /// Shares Value and TrackingTime with ClassViolatedEvent, but derives straight from
    /// AnalyticsEvent and adds an EventId string and an int SourceId.
    /// </summary>
    public class ClassCountingNotifyEvent : AnalyticsEvent
    {
        [JsonProperty("value")] public int Value { get; set; }

        [JsonProperty("tracking_time")] public TimeSpan TrackingTime { get; set; }

        /// <summary>
        /// The key "eventId" is camel case, unlike the snake-case keys around it, so readers must
        /// match it exactly.
        /// </summary>
        [JsonProperty("eventId")] public string EventId { get; set; }

        [JsonProperty("source_id")] public int SourceId { get; set; }

        public ClassCountingNotifyEvent()
        {
            Event = "ClassCountingNotify";
        }
    }
}
