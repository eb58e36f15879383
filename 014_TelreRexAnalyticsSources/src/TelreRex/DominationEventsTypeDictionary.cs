/*
 * Translates a numeric analytics event code into the .NET Type of the event class for that code.
 * One static table keyed by AnalyticsEventType holds all the mappings. TryGetValue casts the
 * incoming int to that enum and looks it up, so the class keeps no per-instance state and every
 * instance gives the same answers. A code with no table entry makes the lookup return false
 * instead of throwing, so callers can skip unknown codes. Several codes share one target class, so
 * the mapping is many-to-one and a Type cannot be turned back into the code it came from.
 */
using TelreRex.Analytics.Core;
using TelreRex.Analytics.Core.Services;
using System;
using System.Collections.Generic;

namespace TelreRex.Analytics.Sources.TelreRex
{
    /// <summary>
    /// Implements IDominationEventsTypeDictionary with a fixed table that nothing loads or changes
    /// at run time, so the result for a given code never varies. Enum member names and class names
    /// often differ, for example AudioException to LoudSoundDetectedEvent, VisitorEntered to
    /// CounterInEvent, Loitering to HumanLoiteringEvent and WeaponDetected to WeaponAppearedEvent.
    /// When tracing which class a code produces, search the table by its entries rather than
    /// guessing from the code's name. Line crossing is split by direction: CrossLineAB and
    /// CrossLine give LineCrossedInEvent, while CrossLineBA gives LineCrossedOutEvent.
    /// </summary>
    public class DominationEventsTypeDictionary : IDominationEventsTypeDictionary
    {
        /// <summary>
        /// Static and read-only, so every instance shares one table and lookups need no locking.
        /// Each key may appear only once; a duplicate key makes the collection initializer throw
        /// when the type is first used. MotionAppeared, CrossLine and EnterArea map to the same
        /// classes as MotionDetected, CrossLineAB and Intrusion. Callers therefore get one
        /// handler for each pair of codes. Adding a code needs both an enum member and an entry
        /// here, or lookups of that code return false.
        /// </summary>
        private static readonly IReadOnlyDictionary<AnalyticsEventType, Type> AnalyticsEventTypeMapping = new Dictionary<AnalyticsEventType, Type>
        {
            { AnalyticsEventType.FireDetected, typeof(FireDetectedEvent) },
            { AnalyticsEventType.SmokeDetected, typeof(SmokeDetectedEvent) },
            { AnalyticsEventType.MotionDetected, typeof(MotionDetectedEvent) },
            { AnalyticsEventType.MotionAppeared, typeof(MotionDetectedEvent) },
            { AnalyticsEventType.WeaponDetected, typeof(WeaponAppearedEvent) },
            { AnalyticsEventType.Flashed, typeof(FlashedEvent) },
            { AnalyticsEventType.Darkened, typeof(DarkenedEvent) },
            { AnalyticsEventType.Defocus, typeof(DefocusedEvent) },
            { AnalyticsEventType.CrossLineAB, typeof(LineCrossedInEvent) },
            { AnalyticsEventType.CrossLine, typeof(LineCrossedInEvent) },
            { AnalyticsEventType.CrossLineBA, typeof(LineCrossedOutEvent) },
            { AnalyticsEventType.Intrusion, typeof(IntrusionEnteredEvent) },
            { AnalyticsEventType.EnterArea, typeof(IntrusionEnteredEvent) },
            { AnalyticsEventType.ExitArea, typeof(IntrusionExitedEvent) },
            { AnalyticsEventType.MinClassViolated, typeof(MinClassViolatedEvent) },
            { AnalyticsEventType.MaxClassViolated, typeof(MaxClassViolatedEvent) },
            { AnalyticsEventType.ExactClassViolated, typeof(ExactClassViolatedEvent) },
            { AnalyticsEventType.LicensePlateRecognized, typeof(LicensePlateRecognizedEvent) },
            { AnalyticsEventType.HumanDetected, typeof(HumanAppearedEvent) },
            { AnalyticsEventType.VehicleDetected, typeof(VehicleAppearedEvent) },
            { AnalyticsEventType.Loitering, typeof(HumanLoiteringEvent) },
            { AnalyticsEventType.FaceDetected, typeof(FaceDetectedEvent) },
            { AnalyticsEventType.ObjectLeft, typeof(ObjectLeftEvent) },
            { AnalyticsEventType.ObjectRemoved, typeof(ObjectRemovedEvent) },
            { AnalyticsEventType.VisitorEntered, typeof(CounterInEvent) },
            { AnalyticsEventType.VisitorExited, typeof(CounterOutEvent) },
            { AnalyticsEventType.LightsOff, typeof(LightsOffEvent) },
            { AnalyticsEventType.SabotageDetectedEvent, typeof(SabotageDetectedEvent) },
            { AnalyticsEventType.HighSpeed, typeof(HighSpeedEvent) },
            { AnalyticsEventType.LowSpeed, typeof(LowSpeedEvent) },
            { AnalyticsEventType.WrongDirection, typeof(WrongDirectionEvent) },
            { AnalyticsEventType.AudioException, typeof(LoudSoundDetectedEvent) },
            { AnalyticsEventType.FaceHidden, typeof(FaceHiddenEvent) },
            { AnalyticsEventType.MotobikeDetected, typeof(MotobikeAppearedEvent) },
            { AnalyticsEventType.BicycleDetected, typeof(BicycleAppearedEvent) },
            { AnalyticsEventType.BusDetected, typeof(BusAppearedEvent) },
            { AnalyticsEventType.TrainDetected, typeof(TrainAppearedEvent) },
            { AnalyticsEventType.PetDetected, typeof(PetAppearedEvent) },
            { AnalyticsEventType.BirdDetected, typeof(BirdAppearedEvent) },
            { AnalyticsEventType.StockDetected, typeof(StockAppearedEvent) },
            { AnalyticsEventType.AirplaneDetected, typeof(AirplaneAppearedEvent) },
            { AnalyticsEventType.InactiveArea, typeof(ZoneInactiveEvent) },
            { AnalyticsEventType.ActiveArea, typeof(ZoneActiveEvent) },
            { AnalyticsEventType.DeviceActivated, typeof(DeviceActiveEvent) },
            { AnalyticsEventType.DeviceInactivated, typeof(DeviceInactiveEvent) },
            { AnalyticsEventType.MinObjectViolated, typeof(MinObjectViolatedEvent) },
            { AnalyticsEventType.MaxObjectViolated, typeof(MaxObjectViolatedEvent) },
            { AnalyticsEventType.ObstacleAppeared, typeof(ObstacleAppearedEvent) },
            { AnalyticsEventType.ObstacleDisappeared, typeof(ObstacleDisappearedEvent) },
            { AnalyticsEventType.NoFaceMaskDetected, typeof(NoFaceMaskEvent) },
            { AnalyticsEventType.NoHardhatDetected, typeof(NoHardhatEvent) },
            { AnalyticsEventType.NoTopCoverallsDetected, typeof(NoTopCoverallsEvent) },
            { AnalyticsEventType.NoBottomCoverallsDetected, typeof(NoBottomCoverallsEvent) },
            { AnalyticsEventType.HumanInDangerDetected, typeof(HumanInDangerEvent) },
            { AnalyticsEventType.FakeFaceDetected, typeof(FakeFaceDetectedEvent) },
            { AnalyticsEventType.SmokingDetected, typeof(SmokingDetectedEvent) },
            { AnalyticsEventType.MaxVolumeViolated, typeof(MaxVolumeViolatedEvent) },
            { AnalyticsEventType.MinVolumeViolated, typeof(MinVolumeViolatedEvent) },
            { AnalyticsEventType.MaxAreaViolated, typeof(MaxAreaViolatedEvent) },
            { AnalyticsEventType.MinAreaViolated, typeof(MinAreaViolatedEvent) },
            { AnalyticsEventType.MaxHeightViolated, typeof(MaxHeightViolatedEvent) },
            { AnalyticsEventType.MinHeightViolated, typeof(MinHeightViolatedEvent) },
            { AnalyticsEventType.GestureReaction, typeof(GestureReactionEvent) },
            { AnalyticsEventType.PoseDetected, typeof(PoseDetectedEvent) },
            { AnalyticsEventType.NoGlassesDetected, typeof(NoGlassesEvent) },
            { AnalyticsEventType.NoRespiratorDetected, typeof(NoRespiratorEvent) },
            { AnalyticsEventType.NoGlovesDetected, typeof(NoGlovesEvent) },
            { AnalyticsEventType.NoBootsDetected, typeof(NoBootsEvent) },
            { AnalyticsEventType.NoGasMaskDetected, typeof(NoGasMaskEvent) },
            { AnalyticsEventType.NoBabushkaDetected, typeof(NoBabushkaEvent) },
            { AnalyticsEventType.NoHeadphonesDetected, typeof(NoHeadphonesEvent) },
            { AnalyticsEventType.NoHelmetDetected, typeof(NoHelmetEvent) },
            { AnalyticsEventType.NoSafetyRopeDetected, typeof(NoSafetyRopeEvent) },
            { AnalyticsEventType.NoCapDetected, typeof(NoCapEvent) },
            { AnalyticsEventType.PhoneFoundEvent, typeof(PhoneFoundEvent) },
            { AnalyticsEventType.KnifeFoundEvent, typeof(KnifeFoundEvent) },
            { AnalyticsEventType.GunFoundEvent, typeof(GunFoundEvent) },
            { AnalyticsEventType.StickFoundEvent, typeof(StickFoundEvent) },
            { AnalyticsEventType.ShockerFoundEvent, typeof(ShockerFoundEvent) },
            { AnalyticsEventType.SprayFoundEvent, typeof(SprayFoundEvent) },
            { AnalyticsEventType.BackpackFoundEvent, typeof(BackpackFoundEvent) },
            { AnalyticsEventType.ArmUnsafeEvent, typeof(ArmUnsafeEvent) },
            { AnalyticsEventType.LegUnsafeEvent, typeof(LegUnsafeEvent) },
            { AnalyticsEventType.HeadUnsafeEvent, typeof(HeadUnsafeEvent) },
            { AnalyticsEventType.BodyUnsafeEvent, typeof(BodyUnsafeEvent) },
            { AnalyticsEventType.ShiftDetectedEvent, typeof(ShiftDetectedEvent) },
        };

        /// <summary>
        /// The cast to AnalyticsEventType does not check whether the number matches an enum member.
        /// Any number without a table entry, including one that names a member the table lacks,
        /// makes the lookup return false and leaves eventType null. For example, passing the
        /// numeric value of AnalyticsEventType.EnterArea returns true with
        /// typeof(IntrusionEnteredEvent), the same result as passing Intrusion. Each lookup is a
        /// single hash probe, so its cost does not grow with the size of the table.
        /// </summary>
        public bool TryGetValue(int analyticsEventType, out Type eventType)
            => AnalyticsEventTypeMapping.TryGetValue((AnalyticsEventType)analyticsEventType, out eventType);
    }
}
