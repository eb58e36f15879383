/*
 * Maps each supported analytics module value to a delegate that builds a new active detector for
 * it, and exposes that map through a membership check and a create call. The constructor fills the
 * table once. After that, IsKnown and Create only read it, so a caller can ask IsKnown first to
 * avoid the exception Create throws for a value with no entry. Most entries build a
 * GenericObjectDetector configured with a module value and the event types it reports, while a few
 * modules get dedicated detector classes.
 */
using System;
using System.Collections.Generic;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models
{
    /// <summary>
    /// Holds no state besides the table filled in the constructor, so calls to IsKnown and Create
    /// leave the factory unchanged.
    /// </summary>
    public class AnalyticsDetectorTypeFactory : IAnalyticsDetectorTypeFactory
    {
        /// <summary>
        /// Keyed by module value, each value is a parameterless delegate, so a detector is built
        /// only when Create runs and not when the table is filled. The read-only type means the
        /// members here can only look entries up.
        /// </summary>
        private readonly IReadOnlyDictionary<AnalyticsModule, Func<IActiveDetector>> _ctor;

        /// <summary>
        /// Returns true only for values that have an entry in the table; for example, both
        /// FireDetector and RcFireDetector return true, while a value absent from the table returns
        /// false.
        /// </summary>
        public bool IsKnown(AnalyticsModule detectorType)
        {
            return _ctor.ContainsKey(detectorType);
        }

        /// <summary>
        /// Looks the value up once with TryGetValue and invokes the stored delegate, so every call
        /// returns a newly built detector; two calls with the same value give two separate
        /// instances.
        /// </summary>
        public IActiveDetector Create(AnalyticsModule detectorType)
        {
            if (!_ctor.TryGetValue(detectorType, out var ctor))
            {
                // An unmapped value raises ArgumentOutOfRangeException carrying the parameter name
                // and the offending value instead of returning null, so callers that cannot
                // guarantee a known value should check IsKnown first.
                throw new ArgumentOutOfRangeException(nameof(detectorType), detectorType,
                    "Unknown detector type!");
            }

            // The detector class and its constructor arguments come entirely from the table entry
            // found above.
            return ctor.Invoke();
        }

        /// <summary>
        /// Builds the whole table up front; supporting a new module means adding one entry here,
        /// after which IsKnown and Create pick it up with no other change.
        /// </summary>
        public AnalyticsDetectorTypeFactory()
        {
            // Entries use indexer initialization, so a key written twice would let the later
            // delegate replace the earlier one without an error. The Rc keys build a detector
            // passed the matching non-Rc module value and the same event types, so
            // Create(RcFireDetector) yields a GenericObjectDetector constructed with FireDetector
            // and FireDetectedEvent. SpeedDetector, LicensePlateDetector and WagonNumberDetector
            // receive only event types, and Heatmap and the two face modules take no arguments.
            var ctor = new Dictionary<AnalyticsModule, Func<IActiveDetector>>
            {
                [AnalyticsModules.Heatmap] = () => new HeatmapDetector(),
                [AnalyticsModules.FaceDetector] = () => new FaceDetectionObjectDetector(),
                [AnalyticsModules.FaceRecognition] = () => new FaceRecognitionDetector(),
                [AnalyticsModules.ObjectLeftDetector] = () => new GenericObjectDetector(AnalyticsModules.ObjectLeftDetector,
                    typeof(ObjectLeftEvent), typeof(ObjectRemovedEvent)),
                [AnalyticsModules.ObjectRemovedDetector] = () => new GenericObjectDetector(AnalyticsModules.ObjectRemovedDetector,
                    typeof(ObjectRemovedEvent)),
                [AnalyticsModules.IntrusionDetector] = () => new GenericObjectDetector(AnalyticsModules.IntrusionDetector,
                    typeof(IntrusionEnteredEvent), typeof(IntrusionExitedEvent)),
                [AnalyticsModules.RcIntrusionDetector] = () => new GenericObjectDetector(AnalyticsModules.IntrusionDetector,
                    typeof(IntrusionEnteredEvent), typeof(IntrusionExitedEvent)),
                [AnalyticsModules.CrossLineDetector] = () => new GenericObjectDetector(AnalyticsModules.CrossLineDetector,
                    typeof(LineCrossedInEvent), typeof(LineCrossedOutEvent)),
                [AnalyticsModules.RcCrossLineDetector] = () => new GenericObjectDetector(AnalyticsModules.CrossLineDetector,
                    typeof(LineCrossedInEvent), typeof(LineCrossedOutEvent)),
                [AnalyticsModules.FireDetector] = () => new GenericObjectDetector(AnalyticsModules.FireDetector,
                    typeof(FireDetectedEvent)),
                [AnalyticsModules.RcFireDetector] = () => new GenericObjectDetector(AnalyticsModules.FireDetector,
                    typeof(FireDetectedEvent)),
                [AnalyticsModules.SmokeDetector] = () => new GenericObjectDetector(AnalyticsModules.SmokeDetector,
                    typeof(SmokeDetectedEvent)),
                [AnalyticsModules.RcSmokeDetector] = () => new GenericObjectDetector(AnalyticsModules.SmokeDetector,
                    typeof(SmokeDetectedEvent)),
                [AnalyticsModules.HumanDetector] = () => new GenericObjectDetector(AnalyticsModules.HumanDetector,
                    typeof(HumanAppearedEvent)),
                [AnalyticsModules.ObjectClassDetector] = () => new GenericObjectDetector(AnalyticsModules.ObjectClassDetector,
                    typeof(HumanAppearedEvent), typeof(VehicleAppearedEvent),
                    typeof(MotobikeAppearedEvent),
                    typeof(BicycleAppearedEvent),
                    typeof(BusAppearedEvent), typeof(TrainAppearedEvent), typeof(PetAppearedEvent), typeof(BirdAppearedEvent),
                    typeof(StockAppearedEvent),
                    typeof(AirplaneAppearedEvent), typeof(WeaponAppearedEvent)),
                [AnalyticsModules.ObjectDetector] = () => new GenericObjectDetector(AnalyticsModules.ObjectDetector,
                    typeof(ObjectAppearedEvent), typeof(MaxObjectViolatedEvent)),
                [AnalyticsModules.ActivityDetector] = () => new GenericObjectDetector(AnalyticsModules.ActivityDetector,
                    typeof(ActiveAreaEvent), typeof(InactiveAreaEvent)),
                [AnalyticsModules.PersonalControlDetector] = () => new PersonControlDetector(
                    AnalyticsModules.PersonalControlDetector, typeof(NoFaceMaskEvent)),
                [AnalyticsModules.HardhatControlDetector] = () => new GenericObjectDetector(
                    AnalyticsModules.HardhatControlDetector, typeof(NoHardhatEvent)),
                [AnalyticsModules.CoverallsControlDetector] = () => new GenericObjectDetector(
                    AnalyticsModules.CoverallsControlDetector, typeof(NoTopCoverallsEvent), typeof(NoBottomCoverallsEvent)),
                [AnalyticsModules.RoomControlDetector] = () => new GenericObjectDetector(
                    AnalyticsModules.RoomControlDetector, typeof(MaxObjectViolatedEvent), typeof(ObstacleAppearedEvent), typeof(ObstacleDisappearedEvent)),
                [AnalyticsModules.RoomControl3DDetector] = () => new GenericObjectDetector(
                    AnalyticsModules.RoomControl3DDetector, typeof(MaxObjectViolatedEvent), typeof(ObstacleAppearedEvent), typeof(ObstacleDisappearedEvent)),
                [AnalyticsModules.WeaponDetector] = () => new GenericObjectDetector(AnalyticsModules.WeaponDetector,
                    typeof(WeaponAppearedEvent)),
                [AnalyticsModules.RcWeaponDetector] = () => new GenericObjectDetector(AnalyticsModules.WeaponDetector,
                    typeof(WeaponAppearedEvent)),
                [AnalyticsModules.DeviceControlDetector] = () => new GenericObjectDetector(AnalyticsModules.DeviceControlDetector,
                    typeof(DeviceActivatedEvent), typeof(DeviceInactivatedEvent)),
                [AnalyticsModules.ZoneControlDetector] = () => new GenericObjectDetector(AnalyticsModules.ZoneControlDetector,
                    typeof(HumanInDangerEvent)),
                [AnalyticsModules.SpeedDirection] = () => new SpeedDetector(
                    typeof(HighSpeedDetectedEvent), typeof(LowSpeedDetectedEvent), typeof(WrongDirectionDetectedEvent)),
                [AnalyticsModules.LicensePlateRecognition] = () => new LicensePlateDetector(
                    typeof(CarNumberRecognizedEvent), typeof(CarNumberUnrecognizedEvent), typeof(PassageExceededEvent)),
                [AnalyticsModules.WagonRecognition] = () => new WagonNumberDetector(
                    typeof(WagonNumberRecognizedEvent), typeof(WagonNumberUnrecognizedEvent)),
                [AnalyticsModules.Volume3DDetector] = () => new GenericObjectDetector(AnalyticsModules.Volume3DDetector, 
                    typeof(MaxVolumeViolatedEvent), typeof(MinVolumeViolatedEvent), 
                    typeof(MaxAreaViolatedEvent), typeof(MinAreaViolatedEvent),
                    typeof(MaxHeightViolatedEvent), typeof(MinHeightViolatedEvent)),
                [AnalyticsModules.GestureDetector] = () => new GenericObjectDetector(AnalyticsModules.GestureDetector,
                    typeof(GestureReactionEvent)),
                [AnalyticsModules.PoseDetector] = () => new GenericObjectDetector(AnalyticsModules.PoseDetector,
                    typeof(PoseDetectedEvent)),
                [AnalyticsModules.MultiObjectCounterDetector] = () => new GenericObjectDetector(AnalyticsModules.MultiObjectCounterDetector,
                    typeof(MinClassViolatedEvent), typeof(MaxClassViolatedEvent)),
                [AnalyticsModules.LoiteringDetectorModule] = () => new GenericObjectDetector(AnalyticsModules.LoiteringDetectorModule,
                    typeof(LoiteringEvent)),
                [AnalyticsModules.EquipmentDetector] = () => new GenericObjectDetector(AnalyticsModules.EquipmentDetector,
                    typeof(NoGlassesDetectedEvent), typeof(NoRespiratorDetectedEvent), typeof(NoGlovesDetectedEvent), typeof(NoBootsDetectedEvent),
                    typeof(NoGasMaskDetectedEvent), typeof(NoBabushkaDetectedEvent), typeof(NoHeadphonesDetectedEvent), typeof(NoHelmetDetectedEvent),
                    typeof(NoSafetyRopeDetectedEvent)),
                [AnalyticsModules.ItemsDetector] = () => new GenericObjectDetector(AnalyticsModules.ItemsDetector,
                    typeof(PhoneFoundEvent), typeof(KnifeFoundEvent), typeof(GunFoundEvent),
                    typeof(StickFoundEvent), typeof(ShockerFoundEvent), typeof(SprayFoundEvent), typeof(BackpackFoundEvent)),
                [AnalyticsModules.SafetyControl] = () => new GenericObjectDetector(AnalyticsModules.SafetyControl,
                    typeof(ArmUnsafeEvent), typeof(LegUnsafeEvent), typeof(HeadUnsafeEvent), typeof(BodyUnsafeEvent))
            };

            // The field is assigned only after every entry is added, so it never refers to a
            // partly filled table; the mutable local is reachable afterwards only through the
            // read-only interface.
            _ctor = ctor;
        }
    }
}
