/*
 * Maps serialized event and object identifiers to the CLR types that represent them. A generic
 * base class keeps a type-to-key dictionary and its reverse. Each subclass fills both in its
 * constructor, one keyed by the EventType enum and one by plain strings. A static facade creates
 * one instance of each as static fields and offers one lookup per key kind. Those lookups return
 * void, so a miss shows only as a null type in the out parameter.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace TelreRex.Analytics.SDK.JsonConverters;

/// <summary>
///     Base mapping between event types and their keys
/// </summary>
internal abstract class BaseTypeConverter<T>
{
    #region Private variables

    /// <summary>
    ///     The map for Type to Enum mappings
    /// </summary>
    private readonly Dictionary<Type, T> EventToEnumMap = new();

    /// <summary>
    ///     The reverse (inverse) mapping for <see cref="EventToEnumMap" />
    /// </summary>
    private readonly Dictionary<T, Type> EnumToEventMap = new();

    #endregion

    /// <summary>
    ///     Add a new mapping for an event and it's event type
    /// </summary>
    /// <param name="analyticsEventType"> The Event type </param>
    /// <param name="eventType"> The Analytics SDK event type </param>
    protected void AddMapping(Type analyticsEventType, T eventType)
    {
        // Dictionary.Add throws ArgumentException if the same Type is registered twice, so each
        // type may appear once per table. The tables are built while the facade's static fields
        // are initialised, so such a throw would surface as a TypeInitializationException on first
        // use. A repeated key keeps the first type registered for it.
        EventToEnumMap.Add(analyticsEventType, eventType);

        // disallow duplicate enum-to-event mappings
        if (!EnumToEventMap.ContainsKey(eventType))
            EnumToEventMap.Add(eventType, analyticsEventType);
    }

    /// <summary>
    ///     Returns the event type mapped from an enum
    /// </summary>
    /// <param name="eventType"> The analytics event type </param>
    /// <param name="analyticsEventType">The output event type</param>
    /// <returns>
    ///     Returns true when is mapped, otherwise false
    /// </returns>
    public bool TryGetEventType(T eventType, out Type analyticsEventType)
    {
        // TryGetValue returns false and sets the out type to null when the key is absent. String
        // keys use the default ordinal, case-sensitive comparison, so "Code" would not find
        // "code".
        return EnumToEventMap.TryGetValue(eventType, out analyticsEventType);
    }
}

/// <summary>
///     Type converter for Analytics EventTypes
/// </summary>
internal class EnumTypeConverter : BaseTypeConverter<EventType>
{
    /// <summary>
    ///     Constructor. Defines all mappings between event and it's event type
    /// </summary>
    public EnumTypeConverter()
    {
        // Each call links one event class to one EventType member. Order does not matter for
        // lookups, but listing the same class twice would make this constructor throw.
        AddMapping(typeof(ObjectLeftEvent), EventType.ObjectLeft);
        AddMapping(typeof(ObjectRemovedEvent), EventType.ObjectRemoved);
        AddMapping(typeof(LineCrossedInEvent), EventType.LineCrossedIn);
        AddMapping(typeof(LineCrossedOutEvent), EventType.LineCrossedOut);
        AddMapping(typeof(IntrusionEnteredEvent), EventType.IntrusionEntered);
        AddMapping(typeof(IntrusionExitedEvent), EventType.IntrusionExited);
        AddMapping(typeof(DefocusedEvent), EventType.Defocused);
        AddMapping(typeof(FlashedEvent), EventType.Flashed);
        AddMapping(typeof(DarkenedEvent), EventType.Darkened);
        AddMapping(typeof(LightsOffEvent), EventType.LightsOff);
        AddMapping(typeof(LightsOnEvent), EventType.LightsOn);
        AddMapping(typeof(LossOfVideoEvent), EventType.LossOfVideo);
        AddMapping(typeof(SceneChangedEvent), EventType.SceneChanged);
        // The enum member name (Sabotaged) differs from the class name, so this entry is the only
        // link between them: looking up EventType.Sabotaged yields SabotageDetectedEvent.
        AddMapping(typeof(SabotageDetectedEvent), EventType.Sabotaged);
        AddMapping(typeof(CounterInEvent), EventType.CounterIn);
        AddMapping(typeof(CounterOutEvent), EventType.CounterOut);
        AddMapping(typeof(MotionDetectedEvent), EventType.MotionDetected);
        AddMapping(typeof(FireDetectedEvent), EventType.FireDetected);
        AddMapping(typeof(SmokeDetectedEvent), EventType.SmokeDetected);
        AddMapping(typeof(LoudSoundDetectedEvent), EventType.LoudSoundDetected);
        AddMapping(typeof(LowSpeedEvent), EventType.LowSpeed);
        AddMapping(typeof(HighSpeedEvent), EventType.HighSpeed);
        AddMapping(typeof(WrongDirectionEvent), EventType.WrongDirection);
        // The two heatmap entries differ from their enum members in word order and in the
        // capitalisation of "map", so neither name can be derived from the other.
        AddMapping(typeof(RealtimeHeatMapEvent), EventType.HeatmapRealtime);
        AddMapping(typeof(ArchiveHeatMapEvent), EventType.HeatmapArchive);
        AddMapping(typeof(FaceAppearedEvent), EventType.FaceAppeared);
        AddMapping(typeof(FaceDisappearedEvent), EventType.FaceDisappeared);
        AddMapping(typeof(FaceIdentifiedEvent), EventType.FaceIdentified);
        AddMapping(typeof(FaceNotIdentifiedEvent), EventType.FaceNotIdentified);
        AddMapping(typeof(FakeFaceDetectedEvent), EventType.FakeFaceDetected);
        AddMapping(typeof(FaceDetectedEvent), EventType.FaceDetected);
        AddMapping(typeof(FaceHiddenEvent), EventType.FaceHidden);
        AddMapping(typeof(HumanAppearedEvent), EventType.HumanAppeared);
        AddMapping(typeof(HumanDetectedEvent), EventType.HumanDetected);
        AddMapping(typeof(VehicleAppearedEvent), EventType.VehicleAppeared);
        AddMapping(typeof(VehicleDetectedEvent), EventType.VehicleDetected);
        AddMapping(typeof(VehicleDisappearedEvent), EventType.VehicleDisappeared);
        AddMapping(typeof(MotobikeAppearedEvent), EventType.MotobikeAppeared);
        AddMapping(typeof(MotobikeDetectedEvent), EventType.MotobikeDetected);
        AddMapping(typeof(MotobikeDisappearedEvent), EventType.MotobikeDisappeared);
        AddMapping(typeof(BicycleAppearedEvent), EventType.BicycleAppeared);
        AddMapping(typeof(BicycleDetectedEvent), EventType.BicycleDetected);
        AddMapping(typeof(BicycleDisappearedEvent), EventType.BicycleDisappeared);
        AddMapping(typeof(BusAppearedEvent), EventType.BusAppeared);
        AddMapping(typeof(BusDetectedEvent), EventType.BusDetected);
        AddMapping(typeof(BusDisappearedEvent), EventType.BusDisappeared);
        AddMapping(typeof(TrainAppearedEvent), EventType.TrainAppeared);
        AddMapping(typeof(TrainDetectedEvent), EventType.TrainDetected);
        AddMapping(typeof(TrainDisappearedEvent), EventType.TrainDisappeared);
        AddMapping(typeof(PetAppearedEvent), EventType.PetAppeared);
        AddMapping(typeof(PetDetectedEvent), EventType.PetDetected);
        AddMapping(typeof(PetDisappearedEvent), EventType.PetDisappeared);
        AddMapping(typeof(BirdAppearedEvent), EventType.BirdAppeared);
        AddMapping(typeof(BirdDetectedEvent), EventType.BirdDetected);
        AddMapping(typeof(BirdDisappearedEvent), EventType.BirdDisappeared);
        AddMapping(typeof(StockAppearedEvent), EventType.StockAppeared);
        AddMapping(typeof(StockDetectedEvent), EventType.StockDetected);
        AddMapping(typeof(StockDisappearedEvent), EventType.StockDisappeared);
        AddMapping(typeof(AirplaneAppearedEvent), EventType.AirplaneAppeared);
        AddMapping(typeof(AirplaneDetectedEvent), EventType.AirplaneDetected);
        AddMapping(typeof(AirplaneDisappearedEvent), EventType.AirplaneDisappeared);
        AddMapping(typeof(ObjectAppearedEvent), EventType.ObjectAppeared);
        AddMapping(typeof(ObjectDetectedEvent), EventType.ObjectDetected);
        AddMapping(typeof(ObjectDisappearedEvent), EventType.ObjectDisappeared);
        AddMapping(typeof(ZoneInactiveEvent), EventType.ZoneInactive);
        AddMapping(typeof(ZoneActiveEvent), EventType.ZoneActive);
        AddMapping(typeof(ObstacleAppearedEvent), EventType.ObstacleAppeared);
        AddMapping(typeof(ObstacleDisappearedEvent), EventType.ObstacleDisappeared);
        AddMapping(typeof(MinObjectViolatedEvent), EventType.MinObjectViolated);
        AddMapping(typeof(MaxObjectViolatedEvent), EventType.MaxObjectViolated);
        AddMapping(typeof(DeviceActivatedEvent), EventType.DeviceActivated);
        AddMapping(typeof(DeviceInactivatedEvent), EventType.DeviceInactivated);
        // From here the enum members and classes often differ by suffixes such as Detected or
        // Event. Each pairing holds only because it is written out here.
        AddMapping(typeof(NoFaceMaskEvent), EventType.NoFaceMaskDetected);
        AddMapping(typeof(NoHardhatEvent), EventType.NoHardhatEvent);
        AddMapping(typeof(NoTopCoverallsEvent), EventType.NoTopCoverallsEvent);
        AddMapping(typeof(NoBottomCoverallsEvent), EventType.NoBottomCoverallsEvent);
        // The enum member adds Detected to the class name HumanInDanger; lookups depend on this
        // exact pairing.
        AddMapping(typeof(HumanInDangerEvent), EventType.HumanInDangerDetected);
        AddMapping(typeof(WagonNumberRecognizedEvent), EventType.WagonNumberRecognized);
        AddMapping(typeof(WeaponAppearedEvent), EventType.WeaponAppeared);
        AddMapping(typeof(WeaponDetectedEvent), EventType.WeaponDetected);
        AddMapping(typeof(WeaponDisappearedEvent), EventType.WeaponDisappeared);
        // LicensePlateRecognition is the key for LicensePlateRecognizedEvent. The next two plate
        // entries use keys that match their class names.
        AddMapping(typeof(LicensePlateRecognizedEvent), EventType.LicensePlateRecognition);
        AddMapping(typeof(LicensePlateNotRecognizedEvent), EventType.LicensePlateNotRecognized);
        AddMapping(typeof(LicensePlateNotFoundEvent), EventType.LicensePlateNotFound);
        AddMapping(typeof(CodeRecognizedEvent), EventType.CodeRecognized);
        AddMapping(typeof(CodeNotFoundEvent), EventType.CodeRecognized);
        AddMapping(typeof(SmokingDetectedEvent), EventType.SmokingDetected);
        AddMapping(typeof(QrVerificationEvent), EventType.QrVerification);
        AddMapping(typeof(MaxVolumeViolatedEvent), EventType.MaxVolumeViolated);
        AddMapping(typeof(MinVolumeViolatedEvent), EventType.MinVolumeViolated);
        AddMapping(typeof(MaxAreaViolatedEvent), EventType.MaxAreaViolated);
        AddMapping(typeof(MinAreaViolatedEvent), EventType.MinAreaViolated);
        AddMapping(typeof(MaxHeightViolatedEvent), EventType.MaxHeightViolated);
        AddMapping(typeof(MinHeightViolatedEvent), EventType.MinHeightViolated);
        AddMapping(typeof(GestureReactionEvent), EventType.GestureReaction);
        AddMapping(typeof(MinClassViolatedEvent), EventType.MinClassViolated);
        AddMapping(typeof(MaxClassViolatedEvent), EventType.MaxClassViolated);
        AddMapping(typeof(ClassCountingNotifyEvent), EventType.ClassCountingNotify);
        AddMapping(typeof(ClassCountingHighAlarmEvent), EventType.ClassCountingHighAlarmEvent);
        AddMapping(typeof(ClassCountingLowAlarmEvent), EventType.ClassCountingLowAlarmEvent);
        AddMapping(typeof(PoseDetectedEvent), EventType.PoseDetected);
        AddMapping(typeof(HumanLoiteringEvent), EventType.HumanLoitering);
        AddMapping(typeof(NoGlassesDetectedEvent), EventType.NoGlassesDetected);
        AddMapping(typeof(NoRespiratorDetectedEvent), EventType.NoRespiratorDetected);
        AddMapping(typeof(NoGlovesDetectedEvent), EventType.NoGlovesDetected);
        AddMapping(typeof(NoBootsDetectedEvent), EventType.NoBootsDetected);
        AddMapping(typeof(NoGasMaskDetectedEvent), EventType.NoGasMaskDetected);
        AddMapping(typeof(NoBabushkaDetectedEvent), EventType.NoBabushkaDetected);
        AddMapping(typeof(NoHeadphonesDetectedEvent), EventType.NoHeadphonesDetected);
        AddMapping(typeof(NoHelmetDetectedEvent), EventType.NoHelmetDetected);
        AddMapping(typeof(NoSafetyRopeDetectedEvent), EventType.NoSafetyRopeDetected);
        AddMapping(typeof(NoCapDetectedEvent), EventType.NoCapDetected);
        // The registered class need not end in Event or share a base type. AddMapping takes any
        // Type, so PersonCheckpointSession is mapped like the others.
        AddMapping(typeof(PersonCheckpointSession), EventType.CheckpointSessionEvent);
        AddMapping(typeof(PhoneFoundEvent), EventType.PhoneFoundEvent);
        AddMapping(typeof(KnifeFoundEvent), EventType.KnifeFoundEvent);
        AddMapping(typeof(GunFoundEvent), EventType.GunFoundEvent);
        AddMapping(typeof(StickFoundEvent), EventType.StickFoundEvent);
        AddMapping(typeof(ShockerFoundEvent), EventType.ShockerFoundEvent);
        AddMapping(typeof(SprayFoundEvent), EventType.SprayFoundEvent);
        AddMapping(typeof(BackpackFoundEvent), EventType.BackpackFoundEvent);
        AddMapping(typeof(ArmUnsafeEvent), EventType.ArmUnsafeEvent);
        AddMapping(typeof(LegUnsafeEvent), EventType.LegUnsafeEvent);
        AddMapping(typeof(HeadUnsafeEvent), EventType.HeadUnsafeEvent);
        AddMapping(typeof(BodyUnsafeEvent), EventType.BodyUnsafeEvent);
        // A new event class needs an EventType member and a line in this constructor before an
        // EventType lookup can resolve it.
        AddMapping(typeof(ShiftDetectedEvent), EventType.ShiftDetectedEvent);
    }
}

/// <summary>
///     Type converter for Analytics objects and events.
///     Supports serialization and deserialization of Analytics objects and events by their mapping names
/// </summary>
internal class StringTypeConverter : BaseTypeConverter<string>
{
    /// <summary>
    ///     Constructor. Defined all mappings between object, event and its mapping name
    /// </summary>
    public StringTypeConverter()
    {
        // Keys in this table are exact, case-sensitive strings. The first three are literal copies
        // of their class names, so renaming one of those classes leaves its key unchanged.
        AddMapping(typeof(BaseObject3D), "BaseObject3D");
        AddMapping(typeof(VolumeObject3D), "VolumeObject3D");
        AddMapping(typeof(AnalyticsObject), "AnalyticsObject");
        // From here several keys are lower-case snake_case words unlike the class names. Incoming
        // JSON must carry them in exactly this form to be resolved.
        AddMapping(typeof(ParkingEnterEvent), "enter_parking");
        AddMapping(typeof(ParkingExitEvent), "exit_parking");
        // This key differs from the class name in capitalisation (Db versus DB) and in its suffix.
        AddMapping(typeof(EditDBEvent), "EditDbRecordRequest");
        AddMapping(typeof(PassageExceededEvent), "passage_exceeded");
        AddMapping(typeof(StartPersonCheckpointSessionEvent), "start_checkpoint_session");
        AddMapping(typeof(EndPersonCheckpointSessionEvent), "end_checkpoint_session");
        AddMapping(typeof(ModifyPersonCheckpointEvent), "modify_person_checkpoint_event");
        // The short key "code" must stay distinct from every other key, because a repeated key
        // keeps only its first type.
        AddMapping(typeof(CodeAlarmEvent), "code");
        AddMapping(typeof(AutoAlarmEvent), "auto_alarm");
        AddMapping(typeof(QrVerificationAlarmEvent), "qrverification");
        // Settings response types share this table with events, so any class that is read by a
        // string name can be listed here.
        AddMapping(typeof(ServerSettingsResponse), "ServerSettingsResponse");
        AddMapping(typeof(ChannelsServerSettingsResponse), "ChannelsServerSettingsResponse");
        AddMapping(typeof(ClassCountingConditionsSettingsResponse), "ClassCountingConditionsSettingsResponse");
        AddMapping(typeof(GestureConditionEvent), "GestureConditionEvent");
    }
}

/// <summary>
///     Simplifies agnostic type conversion via a unified API.
/// </summary>
internal static class FactoryTypeConverter
{
    /// <summary>
    ///     Shared instance of <see cref="StringTypeConverter" />
    /// </summary>
    private static readonly StringTypeConverter StringToType = new();

    /// <summary>
    ///     Shared instance of <see cref="EnumTypeConverter" />
    /// </summary>
    private static readonly EnumTypeConverter EnumToType = new();

    /// <summary>
    ///     Tries get an Analytics event type, associted with json event type
    /// </summary>
    /// <param name="eventType"> Event type </param>
    /// <param name="analyticsType">received SDK event type</param>
    public static void TryGetEventType(string eventType, out Type analyticsType)
        => StringToType.TryGetEventType(eventType, out analyticsType);

    /// <summary>
    ///     Tries get an Analytics event type, associted with json event type
    /// </summary>
    /// <param name="eventType"> Event type </param>
    /// <param name="analyticsType">received SDK event type</param>
    public static void TryGetEventType(EventType eventType, out Type analyticsType)
        => EnumToType.TryGetEventType(eventType, out analyticsType);
}
