/*
 * Defines the event kinds a trigger can react to and the contracts used to read triggers from
 * JSON. EventTriggerType is read and written through TolerantEnumConverter. An IAutomationTrigger
 * keeps its event type and its chosen IAnalyticsEventTriggerSettings in JSON, while
 * AvailableSettings, the options to choose from, is left out. IsTheSame compares two triggers.
 */
using Newtonsoft.Json;
using TelreRex.Analytics.SDK.JsonConverters;

namespace ConfigGUI.Model;

[JsonConverter(typeof(TolerantEnumConverter))]
public enum EventTriggerType
{
    ObjectLeft,
    ObjectRemoved,
    LineCrossedIn,
    LineCrossedOut,
    IntrusionEntered,
    IntrusionExited,
    FaceDetected,
    FaceRecognition,
    CounterIn,
    CounterOut,
    FireDetected,
    SmokeDetected,
    LowSpeed,
    HighSpeed,
    WrongDirection,
    LoudSoundDetected,
    HumanDetected,
    ZoneInactive,
    FaceHidden,
    WagonRecognized,
    Object,
    LicensePlateRecognition,
    NoFaceMaskDetected,
    ZoneActive,
    MaxObjectViolated,
    MinObjectViolated,
    ObstacleAppeared,
    ObstacleDisappeared,
    DeviceInactive,
    DeviceActive,
    HumanInDangerDetected,
    Defocus,
    Flash,
    Darken,
    TextMatch,
    SmokingDetected,
    VehicleDetected,
    MotobikeDetected,
    BicycleDetected,
    BusDetected,
    TrainDetected,
    PetDetected,
    BirdDetected,
    StockDetected,
    AirplaneDetected,
    NoHardhatDetected,
    MaxTotalMass,
    MaxObjectsAmount,
    WeaponDetected,
    NoTopCoveralls,
    NoBottomCoveralls,
    MaxVolumeViolated,
    MinVolumeViolated,
    MaxAreaViolated,
    MinAreaViolated,
    MaxHeightViolated,
    MinHeightViolated,
    GestureReaction,
    PoseDetected,
    MinClassViolated,
    MaxClassViolated,
    HumanLoitering,
    NoGlassesDetected,
    NoRespiratorDetected,
    NoGlovesDetected,
    NoBootsDetected,
    /// <summary>
    /// The explicit 0x43 (67) leaves 66 unused, because NoBootsDetected just before it is
    /// implicitly 65. Members after this one count on from 68, so NoVestDetected is 89. Adding or
    /// moving a member above this line shifts only the numbers above it.
    /// </summary>
    NoGasMaskDetected = 0x43,
    PhoneDetected,
    KnifeDetected,
    GunDetected,
    StickDetected,
    ShockerDetected,
    SprayDetected,
    BackpackDetected,
    NoBabushkaDetected,
    NoHeadphonesDetected,
    NoHelmetDetected,
    NoSafetyRope,
    ArmUnsafeEvent,
    LegUnsafeEvent,
    HeadUnsafeEvent,
    BodyUnsafeEvent,
    NoCap,
    SabotageEvent,
    MotionEvent,
    ShiftEvent,
    NoBraceletDetected,
    NoFrameDetected,
    NoVestDetected,
}

/// <summary>
/// Exposes a setting option of a trigger through two read-only values: a display description and an
/// index.
/// </summary>
public interface IAnalyticsEventTriggerSettings
{
    #region Properties

    string Description { get; }
    int Index { get; }

    #endregion
}

/// <summary>
/// Триггер. Служит сущностью, для считывания информации о триггере из json-файла
/// </summary>
public interface IAutomationTrigger
{
    #region Properties

    [JsonProperty] public EventTriggerType EventType { get; }
    [JsonProperty] public IAnalyticsEventTriggerSettings CurrentSetting { get; set; }
    [JsonIgnore] public EventTriggerSettingsCollection AvailableSettings { get; }

    #endregion

    public bool IsTheSame(IAutomationTrigger other);
}
