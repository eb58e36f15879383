using TelreRex.Analytics.Core;
using TelreRex.Analytics.Core.Services;
using System;
using System.Collections.Generic;

namespace TelreRex.Analytics.Sources.TelreRex
{
    /// <summary>
    /// Resolves a numeric event code from the provider to the event class that represents it.
    /// Several codes can share one class, so the mapping can't be inverted to recover the original
    /// code from a type.
    /// </summary>
    public class DominationEventsTypeDictionary : IDominationEventsTypeDictionary
    {
        /// <summary>
        /// Static and read-only, so every instance shares one table and lookups need no locking.
        /// Each key may appear only once; a duplicate key makes the collection initializer throw
        /// when the type is first used. MotionAppeared, LineCrossed and ZoneEntered map to the same
        /// classes as MotionDetected, LineCrossedIn and IntrusionEntered. Callers therefore get one
        /// handler for each pair of codes. Adding a code needs both an enum member and an entry
        /// here, or lookups of that code return false.
        /// </summary>
        private static readonly IReadOnlyDictionary<AnalyticsEventType, Type> AnalyticsEventTypeMapping = new Dictionary<AnalyticsEventType, Type>
        {
            { AnalyticsEventType.FireDetected, typeof(FireDetectedEvent) },
            { AnalyticsEventType.SmokeDetected, typeof(SmokeDetectedEvent) },
            { AnalyticsEventType.MotionDetected, typeof(MotionDetectedEvent) },
            { AnalyticsEventType.MotionAppeared, typeof(MotionDetectedEvent) },
            { AnalyticsEventType.WeaponAppeared, typeof(WeaponAppearedEvent) },
            { AnalyticsEventType.SceneFlashed, typeof(FlashedEvent) },
            { AnalyticsEventType.SceneDarkened, typeof(DarkenedEvent) },
            { AnalyticsEventType.SceneDefocused, typeof(DefocusedEvent) },
            { AnalyticsEventType.LineCrossedIn, typeof(LineCrossedInEvent) },
            { AnalyticsEventType.LineCrossed, typeof(LineCrossedInEvent) },
            { AnalyticsEventType.LineCrossedOut, typeof(LineCrossedOutEvent) },
            { AnalyticsEventType.IntrusionEntered, typeof(IntrusionEnteredEvent) },
            { AnalyticsEventType.ZoneEntered, typeof(IntrusionEnteredEvent) },
            { AnalyticsEventType.ZoneExited, typeof(IntrusionExitedEvent) },
            { AnalyticsEventType.MinClassViolated, typeof(MinClassViolatedEvent) },
            { AnalyticsEventType.MaxClassViolated, typeof(MaxClassViolatedEvent) },
            { AnalyticsEventType.ExactClassViolated, typeof(ExactClassViolatedEvent) },
            { AnalyticsEventType.LicensePlateRecognized, typeof(LicensePlateRecognizedEvent) },
            { AnalyticsEventType.HumanAppeared, typeof(HumanAppearedEvent) },
            { AnalyticsEventType.VehicleAppeared, typeof(VehicleAppearedEvent) },
            { AnalyticsEventType.HumanLoitering, typeof(HumanLoiteringEvent) },
            { AnalyticsEventType.FaceDetected, typeof(FaceDetectedEvent) },
            { AnalyticsEventType.ObjectLeft, typeof(ObjectLeftEvent) },
            { AnalyticsEventType.ObjectRemoved, typeof(ObjectRemovedEvent) },
            { AnalyticsEventType.CounterIn, typeof(CounterInEvent) },
            { AnalyticsEventType.CounterOut, typeof(CounterOutEvent) },
            { AnalyticsEventType.LightsOff, typeof(LightsOffEvent) },
            { AnalyticsEventType.SabotageDetected, typeof(SabotageDetectedEvent) },
            { AnalyticsEventType.HighSpeed, typeof(HighSpeedEvent) },
            { AnalyticsEventType.LowSpeed, typeof(LowSpeedEvent) },
            { AnalyticsEventType.WrongDirection, typeof(WrongDirectionEvent) },
            { AnalyticsEventType.LoudSoundDetected, typeof(LoudSoundDetectedEvent) },
            { AnalyticsEventType.FaceHidden, typeof(FaceHiddenEvent) },
            { AnalyticsEventType.MotobikeAppeared, typeof(MotobikeAppearedEvent) },
            { AnalyticsEventType.BicycleAppeared, typeof(BicycleAppearedEvent) },
            { AnalyticsEventType.BusAppeared, typeof(BusAppearedEvent) },
            { AnalyticsEventType.TrainAppeared, typeof(TrainAppearedEvent) },
            { AnalyticsEventType.PetAppeared, typeof(PetAppearedEvent) },
            { AnalyticsEventType.BirdAppeared, typeof(BirdAppearedEvent) },
            { AnalyticsEventType.StockAppeared, typeof(StockAppearedEvent) },
            { AnalyticsEventType.AirplaneAppeared, typeof(AirplaneAppearedEvent) },
            { AnalyticsEventType.ZoneInactive, typeof(ZoneInactiveEvent) },
            { AnalyticsEventType.ZoneActive, typeof(ZoneActiveEvent) },
            { AnalyticsEventType.DeviceActive, typeof(DeviceActiveEvent) },
            { AnalyticsEventType.DeviceInactive, typeof(DeviceInactiveEvent) },
            { AnalyticsEventType.MinObjectViolated, typeof(MinObjectViolatedEvent) },
            { AnalyticsEventType.MaxObjectViolated, typeof(MaxObjectViolatedEvent) },
            { AnalyticsEventType.ObstacleAppeared, typeof(ObstacleAppearedEvent) },
            { AnalyticsEventType.ObstacleDisappeared, typeof(ObstacleDisappearedEvent) },
            { AnalyticsEventType.NoFaceMask, typeof(NoFaceMaskEvent) },
            { AnalyticsEventType.NoHardhat, typeof(NoHardhatEvent) },
            { AnalyticsEventType.NoTopCoveralls, typeof(NoTopCoverallsEvent) },
            { AnalyticsEventType.NoBottomCoveralls, typeof(NoBottomCoverallsEvent) },
            { AnalyticsEventType.HumanInDanger, typeof(HumanInDangerEvent) },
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
            { AnalyticsEventType.NoGlasses, typeof(NoGlassesEvent) },
            { AnalyticsEventType.NoRespirator, typeof(NoRespiratorEvent) },
            { AnalyticsEventType.NoGloves, typeof(NoGlovesEvent) },
            { AnalyticsEventType.NoBoots, typeof(NoBootsEvent) },
            { AnalyticsEventType.NoGasMask, typeof(NoGasMaskEvent) },
            { AnalyticsEventType.NoBabushka, typeof(NoBabushkaEvent) },
            { AnalyticsEventType.NoHeadphones, typeof(NoHeadphonesEvent) },
            { AnalyticsEventType.NoHelmet, typeof(NoHelmetEvent) },
            { AnalyticsEventType.NoSafetyRope, typeof(NoSafetyRopeEvent) },
            { AnalyticsEventType.NoCap, typeof(NoCapEvent) },
            { AnalyticsEventType.PhoneFound, typeof(PhoneFoundEvent) },
            { AnalyticsEventType.KnifeFound, typeof(KnifeFoundEvent) },
            { AnalyticsEventType.GunFound, typeof(GunFoundEvent) },
            { AnalyticsEventType.StickFound, typeof(StickFoundEvent) },
            { AnalyticsEventType.ShockerFound, typeof(ShockerFoundEvent) },
            { AnalyticsEventType.SprayFound, typeof(SprayFoundEvent) },
            { AnalyticsEventType.BackpackFound, typeof(BackpackFoundEvent) },
            { AnalyticsEventType.ArmUnsafe, typeof(ArmUnsafeEvent) },
            { AnalyticsEventType.LegUnsafe, typeof(LegUnsafeEvent) },
            { AnalyticsEventType.HeadUnsafe, typeof(HeadUnsafeEvent) },
            { AnalyticsEventType.BodyUnsafe, typeof(BodyUnsafeEvent) },
            { AnalyticsEventType.ShiftDetected, typeof(ShiftDetectedEvent) },
        };

        /// <summary>
        /// The int is cast to the enum without a range check, and C# allows any int in an enum, so
        /// an unknown code simply misses the table. The method returns false and sets eventType to
        /// null, and it never throws for an unrecognized value. The code is matched only by its
        /// numeric value. Renumbering enum members would therefore silently change which class a
        /// provider code resolves to.
        /// </summary>
        public bool TryGetValue(int analyticsEventType, out Type eventType)
            => AnalyticsEventTypeMapping.TryGetValue((AnalyticsEventType)analyticsEventType, out eventType);
    }
}
