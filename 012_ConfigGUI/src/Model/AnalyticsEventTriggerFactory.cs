/*
 * Defines one concrete analytics trigger class per detectable event. Each subclasses
 * AnalyticsEventTrigger and only reports a fixed EventTriggerType, so the kind a trigger carries
 * depends on which class is created. The [JsonProperty]-marked EventType override is how that kind
 * goes into the serialized trigger. The override is a get-only computed property, so reading JSON
 * back cannot change it on an existing instance; choosing the subclass is what sets the kind.
 */
using System;
using Newtonsoft.Json;

namespace ConfigGUI.Model;

/// <summary>
/// Reports FaceDetected. Like every class here it keeps no state of its own, so all other trigger
/// data lives in the base class.
/// </summary>
public class FaceDetectedTrigger : AnalyticsEventTrigger
{
    /// <summary>
    /// Marked so that Newtonsoft.Json writes the event type out with the rest of the trigger.
    /// </summary>
    [JsonProperty]
    public override EventTriggerType EventType => EventTriggerType.FaceDetected;
}
public class HumanDetectedTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType => EventTriggerType.HumanDetected;
}
public class VehicleDetectedTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType => EventTriggerType.VehicleDetected;
}
/// <summary>
/// Both the class name and the enum member are spelled Motobike; keep that spelling when matching
/// values.
/// </summary>
public class MotobikeDetectedTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType => EventTriggerType.MotobikeDetected;
}
public class BicycleDetectedTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType => EventTriggerType.BicycleDetected;
}
public class BusDetectedTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType => EventTriggerType.BusDetected;
}
public class TrainDetectedTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType => EventTriggerType.TrainDetected;
}
public class PetDetectedTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType => EventTriggerType.PetDetected;
}
public class BirdDetectedTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType => EventTriggerType.BirdDetected;
}
public class StockDetectedTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType => EventTriggerType.StockDetected;
}
public class AirplaneDetectedTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType => EventTriggerType.AirplaneDetected;
}
/// <summary>
/// ObjectRemoved and ObjectLeft are separate event types, each with its own class.
/// </summary>
public class ObjectRemovedTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType => EventTriggerType.ObjectRemoved;
}
public class ObjectLeftTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType => EventTriggerType.ObjectLeft;
}
/// <summary>
/// CounterIn and CounterOut are distinct kinds, so each counting direction needs its own trigger
/// instance.
/// </summary>
public class CounterInTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType => EventTriggerType.CounterIn;
}
public class CounterOutTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType => EventTriggerType.CounterOut;
}
public class FireDetectedTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType => EventTriggerType.FireDetected;
}
public class SmokeDetectedTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType => EventTriggerType.SmokeDetected;
}
public class LoudSoundDetectedTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType => EventTriggerType.LoudSoundDetected;
}
/// <summary>
/// The class names say Detected, but the enum members are plain LowSpeed and HighSpeed.
/// </summary>
public class LowSpeedDetectedTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType => EventTriggerType.LowSpeed;
}
public class HighSpeedDetectedTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType => EventTriggerType.HighSpeed;
}
public class WrongDirectionTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType => EventTriggerType.WrongDirection;
}
public class FaceHiddenTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType => EventTriggerType.FaceHidden;
}
/// <summary>
/// Named ObjectDetectedTrigger, but it maps to the enum member Object, not to an ObjectDetected
/// value.
/// </summary>
public class ObjectDetectedTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType => EventTriggerType.Object;
}
/// <summary>
/// The class name drops the Detected suffix that the enum member NoFaceMaskDetected carries.
/// </summary>
public class NoFaceMaskTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType => EventTriggerType.NoFaceMaskDetected;
}

public class NoHardhatDetectedTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType => EventTriggerType.NoHardhatDetected;
}
/// <summary>
/// Maps to HumanInDangerDetected, a longer name than the class has.
/// </summary>
public class HumanInDangerTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType => EventTriggerType.HumanInDangerDetected;
}
public class NoTopCoverallsTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType => EventTriggerType.NoTopCoveralls;
}
public class NoBottomCoverallsTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType => EventTriggerType.NoBottomCoveralls;
}
/// <summary>
/// MaxObjectViolated, MinObjectViolated, MaxTotalMass and MaxObjectsAmount are four separate kinds;
/// pick the class by the exact enum member you need.
/// </summary>
public class MaxObjectViolatedTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType => EventTriggerType.MaxObjectViolated;
}
public class MinObjectViolatedTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType => EventTriggerType.MinObjectViolated;
}
public class MaxTotalMassTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType => EventTriggerType.MaxTotalMass;
}
public class MaxObjectsAmountTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType => EventTriggerType.MaxObjectsAmount;
}
public class ObstacleAppearedTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType => EventTriggerType.ObstacleAppeared;
}
public class ObstacleDisappearedTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType => EventTriggerType.ObstacleDisappeared;
}
/// <summary>
/// Activated and Inactivated map to DeviceActive and DeviceInactive; the class and enum names
/// differ in form.
/// </summary>
public class DeviceActivatedTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType => EventTriggerType.DeviceActive;
}
public class DeviceInactivatedTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType => EventTriggerType.DeviceInactive;
}
/// <summary>
/// Defocus, Flash and Darken close the list, and their class names match the enum members apart
/// from the Trigger suffix.
/// </summary>
public class DefocusTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType => EventTriggerType.Defocus;
}
public class FlashTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType => EventTriggerType.Flash;
}
public class DarkenTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType => EventTriggerType.Darken;
}
