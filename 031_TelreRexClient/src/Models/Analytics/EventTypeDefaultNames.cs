/*
 * Turns analytics events into localized display names. A Type-keyed dictionary, built once at type
 * initialization, supplies the name for most event classes, and any class missing from it falls
 * back to its bare type name. For event instances, gesture-reaction and pose events are named from
 * the reaction or pose they carry, through GestureReactionDefaultNames and
 * PoseDetectedDefaultNames. Every other instance goes through the same type lookup. The view-model
 * overload only unwraps its event and forwards it.
 */
using System;
using System.Collections.Generic;
using static TelreRex.Client.Localization.Global;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;
using TelreRex.Client.ViewModels;

namespace TelreRex.Client.Models.Analytics;

/// <summary>
/// Holds no mutable state: its only field is the read-only dictionary, filled once and never
/// changed afterwards, so repeated calls with the same input return the same string.
/// </summary>
public static class EventTypeDefaultNames
{
    /// <summary>
    /// Matches the exact runtime Type only, so a subclass of a listed event is not found and gets
    /// its own Name. For example, a derived type called MyCounterInEvent would yield
    /// "MyCounterInEvent" rather than the CounterIn tooltip. A null type makes TryGetValue throw
    /// ArgumentNullException.
    /// </summary>
    public static string GetName(Type eventType) => EventNamesDictionary.TryGetValue(eventType, out var result) ? result : eventType.Name;

    /// <summary>
    /// The instance overload lets the payload refine the name for two event kinds; every other
    /// event is named purely by its runtime type.
    /// </summary>
    public static string GetName(MarkerEvent eventInstance)
    {
        // Because the type is read first, a null event throws NullReferenceException here, before
        // any branch.
        var eventType = eventInstance.GetType();
        // The is tests also accept subclasses of GestureReactionEvent and PoseDetectedEvent,
        // unlike the exact-type dictionary lookup, so a derived gesture event is still named by
        // its reaction.
        if (eventInstance is GestureReactionEvent)
        {
            // Names the event after its Reaction object. A Reaction of type SOSReactionType gives
            // EventImageTooltip_GestureSOS instead of the generic
            // EventImageTooltip_GestureReaction that the dictionary holds for this event type,
            // while a NoReactionType reaction maps back to that generic text. A null Reaction
            // throws inside the extension when it calls GetType.
            return GestureReactionDefaultNames.GetName(((GestureReactionEvent)eventInstance).Reaction);
        }
        else if (eventInstance is PoseDetectedEvent)
        {
            // Same pattern for poses: a Pose of type PoseLyingDetectedClassType yields
            // EventImageTooltip_PoseLying, and an unlisted pose class yields its own type name
            // rather than the PoseDetector text stored for this event type.
            return PoseDetectedDefaultNames.GetName(((PoseDetectedEvent)eventInstance).Pose);
        }
        else
        {
            // Covers every other event, including the channel and pin events listed below, by
            // exact runtime type.
            return GetName(eventType);
        }
    }

    /// <summary>
    /// Passes the view model's Event to the GetName overload that matches its declared type, so a
    /// view model is named exactly like its underlying event. A null view model throws when Event
    /// is read.
    /// </summary>
    public static string GetName(AnalyticsEventViewModel eventInstance) => GetName(eventInstance.Event);

    /// <summary>
    /// The Language members are read once, when this initializer runs during type initialization,
    /// and GetName returns those captured strings from then on. Entries are assigned through the
    /// indexer, so a key listed twice, as GestureReactionEvent is, keeps the value of its last
    /// assignment instead of throwing as Add would; both assignments store the same string. Some
    /// events share text with other maps; for example, FaceIdentifiedEvent uses the same
    /// EventImageTooltip_FaceIdentified as FaceEventTypeDescription.
    /// </summary>
    private static readonly IReadOnlyDictionary<Type, string> EventNamesDictionary =
        new Dictionary<Type, string>()
        {
            [typeof(ChannelLostSignal)] = Language.LostSignalEventName,
            [typeof(ChannelRestoreSignal)] = Language.RestoreSignalEventName,
            [typeof(ChannelAlarm)] = Language.AlarmEventName,

            [typeof(ShowCameraOrionEvent)] = Language.ShowCameraOrionEventName,


            [typeof(PinConnectedEvent)] = Language.PinConnectedEventName,
            [typeof(PinDisconnectedEvent)] = Language.PinDisconnectedEventName,
            [typeof(UnknownAnalyticsEvent)] = Language.EventImageTooltip_UnknownEvent,


            [typeof(FaceDetectedEvent)] = Language.FaceDetected,
            [typeof(IntrusionEnteredEvent)] = Language.IntrusionEntered,
            [typeof(IntrusionExitedEvent)] = Language.IntrusionExited,
            [typeof(ObjectLeftEvent)] = Language.ObjectLeft,
            [typeof(ObjectRemovedEvent)] = Language.ObjectRemoved,
            [typeof(CounterInEvent)] = Language.EventImageTooltip_CounterIn,
            [typeof(CounterOutEvent)] = Language.EventImageTooltip_CounterOut,
            [typeof(LineCrossedInEvent)] = Language.EventImageTooltip_LineCrossedIn,
            [typeof(LineCrossedOutEvent)] = Language.EventImageTooltip_LineCrossedOut,
            [typeof(FireDetectedEvent)] = Language.EventImageTooltip_FireDetected,
            [typeof(SmokeDetectedEvent)] = Language.EventImageTooltip_SmokeDetected,
            [typeof(LoudSoundEvent)] = Language.EventImageTooltip_LoudSound,
            [typeof(LoiteringEvent)] = Language.EventImageTooltip_Loitering,
            [typeof(DefocusedEvent)] = Language.EventImageTooltip_Defocused,
            [typeof(FlashedEvent)] = Language.EventImageTooltip_Flashed,
            [typeof(DarkenedEvent)] = Language.EventImageTooltip_Darkened,
            [typeof(LightsOffEvent)] = Language.EventImageTooltip_LightsOff,
            [typeof(LightsOnEvent)] = Language.EventImageTooltip_LightsOn,
            [typeof(LossOfVideoEvent)] = Language.EventImageTooltip_LossOfVideo,
            [typeof(SceneChangedEvent)] = Language.EventImageTooltip_SceneChange,
            [typeof(LowSpeedDetectedEvent)] = Language.EventImageTooltip_LowSpeed,
            [typeof(HighSpeedDetectedEvent)] = Language.EventImageTooltip_HighSpeed,
            [typeof(WrongDirectionDetectedEvent)] = Language.EventImageTooltip_WrongDirection,
            [typeof(FaceHiddenDetectedEvent)] = Language.EventImageTooltip_FaceHidden,
            [typeof(FaceIdentifiedEvent)] = Language.EventImageTooltip_FaceIdentified,
            [typeof(FaceNotIdentifiedEvent)] = Language.EventImageTooltip_FaceNotIdentified,
            [typeof(FakeFaceDetectedEvent)] = Language.EventImageTooltip_FakeFaceDetected,
            [typeof(InactiveAreaEvent)] = Language.EventImageTooltip_InactiveArea,
            [typeof(ActiveAreaEvent)] = Language.EventImageTooltip_ActiveArea,
            [typeof(HumanAppearedEvent)] = Language.EventImageTooltip_HumanAppeared,
            [typeof(VehicleAppearedEvent)] = Language.EventImageTooltip_VehicleAppeared,
            [typeof(MotobikeAppearedEvent)] = Language.EventImageTooltip_MotobikeAppeared,
            [typeof(BicycleAppearedEvent)] = Language.EventImageTooltip_BicycleAppeared,
            [typeof(BusAppearedEvent)] = Language.EventImageTooltip_BusAppeared,
            [typeof(TrainAppearedEvent)] = Language.EventImageTooltip_TrainAppeared,
            [typeof(PetAppearedEvent)] = Language.EventImageTooltip_PetAppeared,
            [typeof(BirdAppearedEvent)] = Language.EventImageTooltip_BirdAppeared,
            [typeof(StockAppearedEvent)] = Language.EventImageTooltip_StockAppeared,
            [typeof(AirplaneAppearedEvent)] = Language.EventImageTooltip_AirplaneAppeared,
            [typeof(WeaponAppearedEvent)] = Language.EventImageTooltip_WeaponAppeared,
            [typeof(ObjectAppearedEvent)] = Language.EventImageTooltip_ObjectAppeared,
            [typeof(WagonNumberRecognizedEvent)] = Language.EventImageTooltip_WagonNumberRecognized,
            [typeof(WagonNumberUnrecognizedEvent)] = Language.EventImageTooltip_WagonNumberUnrecognized,
            [typeof(CarNumberRecognizedEvent)] = Language.EventImageTooltip_CarNumberRecognized,
            [typeof(CarNumberUnrecognizedEvent)] = Language.EventImageTooltip_CarNumberUnrecognized,
            [typeof(CarDetectedEvent)] = Language.EventImageTooltip_CarDetected,
            [typeof(ParkingEnterEvent)] = Language.EventImageTooltip_CarInParking,
            [typeof(ParkingExitEvent)] = Language.EventImageTooltip_CarLeftParking,
            [typeof(PassageExceededEvent)] = Language.EventImageTooltip_CarPassageExceededEvent,
            [typeof(NoFaceMaskEvent)] = Language.EventImageTooltip_NoFaceMaskDetected,
            [typeof(NoHardhatEvent)] = Language.EventImageTooltip_NoHardhatDetected,
            [typeof(NoTopCoverallsEvent)] = Language.EventImageTooltip_NoTopCoverallsDetected,
            [typeof(NoBottomCoverallsEvent)] = Language.EventImageTooltip_NoBottomCoverallsDetected,
            [typeof(TemperatureDetectedEvent)] = Language.EventImageTooltip_TemperatureDetected,
            [typeof(FeverDetectedEvent)] = Language.EventImageTooltip_FeverDetected,
            [typeof(TextIntegrationEvent)] = Language.EventImageTooltip_TextIntegration,
            [typeof(HumanInDangerEvent)] = Language.EventImageTooltip_HumanInDangerDetected,
            [typeof(MinObjectViolatedEvent)] = Language.EventImageTooltip_MinObjectViolated,
            [typeof(MaxObjectViolatedEvent)] = Language.EventImageTooltip_MaxObjectViolated,
            [typeof(DeviceActivatedEvent)] = Language.EventImageTooltip_DeviceActivated,
            [typeof(DeviceInactivatedEvent)] = Language.EventImageTooltip_DeviceInactivated,
            [typeof(ObstacleAppearedEvent)] = Language.EventImageTooltip_ObstacleAppeared,
            [typeof(ObstacleDisappearedEvent)] = Language.EventImageTooltip_ObstacleDisappeared,
            [typeof(CodeRecognizedEvent)] = Language.EventImageTooltip_CodeRecognized,
            [typeof(CodeUnrecognizedEvent)] = Language.EventImageTooltip_CodeUnrecognized,
            [typeof(CodeNotFoundEvent)] = Language.EventImageTooltip_CodeNotFound,
            [typeof(SmokingDetectedEvent)] = Language.EventImageTooltip_SmokingDetected,
            [typeof(FemtoStatusEvent)] = Language.EventImageTooltip_FemtoStatus,
            [typeof(CodeAlarmEvent)] = Language.AlarmEvent,
            [typeof(MotionStartedEvent)] = Language.MotionDetected,
            [typeof(CarAlarmEvent)] = Language.CarAlarmEvent,
            [typeof(MaxVolumeViolatedEvent)] = Language.EventImageTooltip_MaxVolumeViolated,
            [typeof(MinVolumeViolatedEvent)] = Language.EventImageTooltip_MinVolumeViolated,
            [typeof(MaxAreaViolatedEvent)] = Language.EventImageTooltip_MaxAreaViolated,
            [typeof(MinAreaViolatedEvent)] = Language.EventImageTooltip_MinAreaViolated,
            [typeof(MaxHeightViolatedEvent)] = Language.EventImageTooltip_MaxHeightViolated,
            [typeof(MinHeightViolatedEvent)] = Language.EventImageTooltip_MinHeightViolated,
            [typeof(GestureReactionEvent)] = Language.EventImageTooltip_GestureReaction,
            [typeof(MinClassViolatedEvent)] = Language.EventImageTooltip_MinClassViolated,
            [typeof(MaxClassViolatedEvent)] = Language.EventImageTooltip_MaxClassViolated,
            [typeof(GestureReactionEvent)] = Language.EventImageTooltip_GestureReaction,
            [typeof(PoseDetectedEvent)] = Language.EventImageTooltip_PoseDetector,
            [typeof(NoGlassesDetectedEvent)] = Language.EventImageTooltip_GlassesEvent,
            [typeof(NoRespiratorDetectedEvent)] = Language.EventImageTooltip_RespiratorEvent,
            [typeof(NoGlovesDetectedEvent)] = Language.EventImageTooltip_GlovesEvent,
            [typeof(NoBootsDetectedEvent)] = Language.EventImageTooltip_BootsEvent,
            [typeof(NoGasMaskDetectedEvent)] = Language.EventImageTooltip_GasMaskEvent,
            [typeof(NoBabushkaDetectedEvent)] = Language.EventImageTooltip_BabushkaEvent,
            [typeof(NoHeadphonesDetectedEvent)] = Language.EventImageTooltip_HeadphonesEvent,
            [typeof(NoHelmetDetectedEvent)] = Language.EventImageTooltip_HelmetEvent,
            [typeof(NoSafetyRopeDetectedEvent)] = Language.EventImageTooltip_SafetyRopeEvent,
            [typeof(PhoneFoundEvent)] = Language.EventImageTooltip_PhoneFoundEvent,
            [typeof(KnifeFoundEvent)] = Language.EventImageTooltip_KnifeFoundEvent,
            [typeof(GunFoundEvent)] = Language.EventImageTooltip_GunFoundEvent,
            [typeof(StickFoundEvent)] = Language.EventImageTooltip_StickFoundEvent,
            [typeof(ShockerFoundEvent)] = Language.EventImageTooltip_ShockerFoundEvent,
            [typeof(SprayFoundEvent)] = Language.EventImageTooltip_SprayFoundEvent,
            [typeof(BackpackFoundEvent)] = Language.EventImageTooltip_BackpackFoundEvent,
            [typeof(ArmUnsafeEvent)] = Language.EventImageTooltip_ArmUnsafeEvent,
            [typeof(LegUnsafeEvent)] = Language.EventImageTooltip_LegUnsafeEvent,
            [typeof(HeadUnsafeEvent)] = Language.EventImageTooltip_HeadUnsafeEvent,
            [typeof(BodyUnsafeEvent)] = Language.EventImageTooltip_BodyUnsafeEvent,
        };
}
