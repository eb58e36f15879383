/*
 * Defines the shared base for analytics event triggers and two factories that build them. Each
 * trigger carries an event type and a current settings object. Concrete subclasses supply the
 * event type, and the settings object is saved to JSON and raises change notifications. A list of
 * available settings is kept out of JSON. One factory turns a single event type into one fresh
 * trigger. The other turns a detector type into the fresh, ordered set of triggers that detector
 * offers. IsTheSame treats the event type alone as a trigger's identity.
 */
using Newtonsoft.Json;
using TelreRex.Analytics.SDK;
using ConfigGUI.ViewModel.EditChannelModules;
using System;
using System.Collections.Generic;

namespace ConfigGUI.Model
{
    /// <summary>
    /// Abstract base, so instances exist only as subclasses; a subclass mainly differs by the
    /// EventType it overrides, while the base holds the selected settings and the collection of
    /// settings to pick from.
    /// </summary>
    public abstract class AnalyticsEventTrigger : NotifyObject, IAutomationTrigger
    {
        /// <summary>
        /// Assign through CurrentSetting rather than directly, so that the change passes through
        /// RaisePropertyChanged.
        /// </summary>
        private IAnalyticsEventTriggerSettings _settings;


        /// <summary>
        /// Each instance gets its own collection at construction, and JsonIgnore keeps it out of
        /// the saved form; IntrusionTrigger.SetIndex looks up entries here by their Index.
        /// </summary>
        [JsonIgnore] public EventTriggerSettingsCollection AvailableSettings { get; } = new EventTriggerSettingsCollection();

        /// <summary>
        /// Serialized so the saved JSON records which trigger this is; subclasses override it with
        /// a constant, e.g. IntrusionEnteredTrigger returns EventTriggerType.IntrusionEntered. It
        /// is the key compared by IsTheSame and by AutomationTriggerByEventTypeEqualityComparer.
        /// </summary>
        [JsonProperty] public virtual EventTriggerType EventType { get; }


        /// <summary>
        /// The selected settings object, saved together with the trigger; IntrusionTrigger sets it
        /// both in its constructor and in SetIndex.
        /// </summary>
        [JsonProperty]
        public IAnalyticsEventTriggerSettings CurrentSetting
        {
            get => _settings;
            // RaisePropertyChanged receives the backing field by ref, which is how the new value
            // reaches _settings, since the getter reads only that field.
            set => RaisePropertyChanged(ref _settings, value);
        }

       

        /// <summary>
        /// Compares by event type only, and the settings are ignored. Example:
        /// IntrusionEnteredTrigger(1) and IntrusionEnteredTrigger(2) count as the same, while
        /// IntrusionEnteredTrigger(0) and IntrusionExitedTrigger(0) do not. A null other fails the
        /// type pattern and yields false.
        /// </summary>
        public bool IsTheSame(IAutomationTrigger other)
        {
            // The is-pattern tests the runtime type and binds it in one step, so an
            // IAutomationTrigger that is not an AnalyticsEventTrigger never matches, even with an
            // equal EventType.
            if (other is AnalyticsEventTrigger analytics && analytics.EventType == EventType)
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Creates one trigger for one event type, as a new instance on every call, so changing its
        /// settings affects no other trigger. Example: EventTriggerType.IntrusionEntered yields an
        /// IntrusionEnteredTrigger whose CurrentSetting is an IntrusionSettings with Index 0.
        /// </summary>
        public static AnalyticsEventTrigger GetAnalyticsEventTrigger(EventTriggerType type)
        {
            // Each case maps one enum value to exactly one trigger class; an EventTriggerType
            // value with no case here reaches the default and throws.
            switch (type)
            {
                case EventTriggerType.ObjectLeft:
                    return new ObjectLeftTrigger();
                case EventTriggerType.ObjectRemoved:
                    return new ObjectRemovedTrigger();
                case EventTriggerType.LineCrossedIn:
                    // Line crossing, intrusion and zone triggers take an integer argument, passed
                    // as 0 here; for the intrusion triggers, IntrusionTrigger's constructor turns
                    // it into the Index of their initial IntrusionSettings.
                    return new LineCrossedInTrigger(0);
                case EventTriggerType.LineCrossedOut:
                    return new LineCrossedOutTrigger(0);
                case EventTriggerType.IntrusionEntered:
                    return new IntrusionEnteredTrigger(0);
                case EventTriggerType.IntrusionExited:
                    return new IntrusionExitedTrigger(0);
                case EventTriggerType.FaceRecognition:
                    // Recognition-style triggers get a settings object at construction: face
                    // recognition starts with NotRecognizedSettings, wagon recognition with
                    // WagonRecognitionSettings, license plates with NumberNotRecognizedSettings
                    // and text match with ContainsWildcardSettings.
                    return new RecognitionTrigger(new NotRecognizedSettings());
                case EventTriggerType.FaceDetected:
                    return new FaceDetectedTrigger();
                case EventTriggerType.CounterIn:
                    return new CounterInTrigger();
                case EventTriggerType.CounterOut:
                    return new CounterOutTrigger();
                case EventTriggerType.FireDetected:
                    return new FireDetectedTrigger();
                case EventTriggerType.SmokeDetected:
                    return new SmokeDetectedTrigger();
                case EventTriggerType.LowSpeed:
                    return new LowSpeedDetectedTrigger();
                case EventTriggerType.HighSpeed:
                    return new HighSpeedDetectedTrigger();
                case EventTriggerType.WrongDirection:
                    return new WrongDirectionTrigger();
                case EventTriggerType.LoudSoundDetected:
                    return new LoudSoundDetectedTrigger();
                case EventTriggerType.ZoneInactive:
                    return new ZoneInactiveTrigger(0);
                case EventTriggerType.ZoneActive:
                    return new ZoneActiveTrigger(0);
                case EventTriggerType.FaceHidden:
                    return new FaceHiddenTrigger();
                case EventTriggerType.HumanDetected:
                    return new HumanDetectedTrigger();
                case EventTriggerType.WagonRecognized:
                    return new WagonNumberRecognizedTrigger(new WagonRecognitionSettings());
                case EventTriggerType.LicensePlateRecognition:
                    return new LicensePlateRecognitionTrigger(new NumberNotRecognizedSettings());
                case EventTriggerType.Object:
                    return new ObjectDetectedTrigger();
                case EventTriggerType.NoFaceMaskDetected:
                    return new NoFaceMaskTrigger();
                case EventTriggerType.NoHardhatDetected:
                    return new NoHardhatDetectedTrigger();
                case EventTriggerType.NoTopCoveralls:
                    return new NoTopCoverallsTrigger();
                case EventTriggerType.NoBottomCoveralls:
                    return new NoBottomCoverallsTrigger();
                case EventTriggerType.HumanInDangerDetected:
                    return new HumanInDangerTrigger();
                case EventTriggerType.MinObjectViolated:
                    return new MinObjectViolatedTrigger();
                case EventTriggerType.MaxObjectViolated:
                    return new MaxObjectViolatedTrigger();
                case EventTriggerType.MaxTotalMass:
                    return new MaxTotalMassTrigger();
                case EventTriggerType.MaxObjectsAmount:
                    return new MaxObjectsAmountTrigger();
                case EventTriggerType.WeaponDetected:
                    return new WeaponDetectedTrigger();
                case EventTriggerType.DeviceActive:
                    return new DeviceActivatedTrigger();
                case EventTriggerType.DeviceInactive:
                    return new DeviceInactivatedTrigger();
                case EventTriggerType.ObstacleAppeared:
                    return new ObstacleAppearedTrigger();
                case EventTriggerType.ObstacleDisappeared:
                    return new ObstacleDisappearedTrigger();
                case EventTriggerType.Defocus:
                    return new DefocusTrigger();
                case EventTriggerType.Flash:
                    return new FlashTrigger();
                case EventTriggerType.Darken:
                    return new DarkenTrigger();
                case EventTriggerType.TextMatch:
                    return new TextMatchTrigger(new ContainsWildcardSettings(""));
                case EventTriggerType.SmokingDetected:
                    return new SmokingDetectedTrigger();
                case EventTriggerType.VehicleDetected:
                    return new VehicleDetectedTrigger();
                case EventTriggerType.MotobikeDetected:
                    return new MotobikeDetectedTrigger();
                case EventTriggerType.BicycleDetected:
                    return new BicycleDetectedTrigger();
                case EventTriggerType.BusDetected:
                    return new BusDetectedTrigger();
                case EventTriggerType.TrainDetected:
                    return new TrainDetectedTrigger();
                case EventTriggerType.PetDetected:
                    return new PetDetectedTrigger();
                case EventTriggerType.BirdDetected:
                    return new BirdDetectedTrigger();
                case EventTriggerType.StockDetected:
                    return new StockDetectedTrigger();
                case EventTriggerType.AirplaneDetected:
                    return new AirplaneDetectedTrigger();
                case EventTriggerType.MaxVolumeViolated:
                    return new MaxVolumeViolatedEventTrigger();
                case EventTriggerType.MinVolumeViolated:
                    return new MinVolumeViolatedEventTrigger();
                case EventTriggerType.MaxAreaViolated:
                    return new MaxAreaViolatedEventTrigger();
                case EventTriggerType.MinAreaViolated:
                    return new MinAreaViolatedEventTrigger();
                case EventTriggerType.MaxHeightViolated:
                    return new MaxHeightViolatedEventTrigger();
                case EventTriggerType.MinHeightViolated:
                    return new MinHeightViolatedEventTrigger();
                case EventTriggerType.GestureReaction:
                    return new GestureReactionEventTrigger();
                case EventTriggerType.MinClassViolated:
                    return new MinClassViolatedEventTrigger();
                case EventTriggerType.MaxClassViolated:
                    return new MaxClassViolatedEventTrigger();
                case EventTriggerType.PoseDetected:
                    return new PoseDetectedEventTrigger();

                case EventTriggerType.HumanLoitering:
                    return new HumanLoiteringEventTrigger();
                case EventTriggerType.NoGlassesDetected:
                    return new NoGlassesDetectedEventTrigger();

                case EventTriggerType.NoRespiratorDetected:
                    return new NoRespiratorDetectedEventTrigger();

                case EventTriggerType.NoGlovesDetected:
                    return new NoGlovesDetectedEventTrigger();

                case EventTriggerType.NoBootsDetected:
                    return new NoBootsDetectedEventTrigger();

                case EventTriggerType.NoGasMaskDetected:
                    return new NoGasMaskDetectedEventTrigger();

                case EventTriggerType.NoBabushkaDetected:
                    return new NoBabushkaDetectedEventTrigger();

                case EventTriggerType.NoHeadphonesDetected:
                    return new NoHeadphonesDetectedEventTrigger();

                case EventTriggerType.NoHelmetDetected:
                    return new NoHelmetDetectedEventTrigger();

                case EventTriggerType.NoSafetyRope:
                    return new NoSafetyRopeDetectedEventTrigger();

                case EventTriggerType.NoCap:
                    return new NoCapDetectedEventTrigger();

                case EventTriggerType.PhoneDetected:
                    return new PhoneFoundEventTrigger();

                case EventTriggerType.KnifeDetected:
                    return new KnifeFoundEventTrigger();

                case EventTriggerType.GunDetected:
                    return new GunFoundEventTrigger();

                case EventTriggerType.StickDetected:
                    return new StickFoundEventTrigger();

                case EventTriggerType.ShockerDetected:
                    return new ShockerFoundEventTrigger();

                case EventTriggerType.SprayDetected:
                    return new SprayFoundEventTrigger();

                case EventTriggerType.BackpackDetected:
                    return new BackpackFoundEventTrigger();
                case EventTriggerType.ArmUnsafeEvent:
                    return new ArmUnsafeEventTrigger();
                case EventTriggerType.LegUnsafeEvent:
                    return new LegUnsafeEventTrigger();
                case EventTriggerType.HeadUnsafeEvent:
                    return new HeadUnsafeEventTrigger();
                case EventTriggerType.BodyUnsafeEvent:
                    return new BodyUnsafeEventTrigger();
                case EventTriggerType.SabotageEvent:
                    return new SabotageDetectedEventTrigger();
                case EventTriggerType.MotionEvent:
                    // The motion trigger is created for the Human class, the same as in the
                    // RcMotion case of the detector overload.
                    return new MotionEventTrigger(ObjectClassType.Human);
				case EventTriggerType.ShiftEvent:
                    return new ShiftDetectedEventTrigger();
                default:
                    // Any value without a case, including an integer cast to the enum that names
                    // no member, throws ArgumentOutOfRangeException carrying the rejected value.
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        /// <summary>
        /// Returns the triggers a detector type can raise, in a fixed order, as a new list on every
        /// call, so callers never share instances between calls. Several detector types share a
        /// case and so get identical sets. Detector types without triggers return an empty array,
        /// so callers always get a list, never null.
        /// </summary>
        public static IReadOnlyList<AnalyticsEventTrigger> GetAnalyticsEventTrigger(AnalyticsDetectorType type)
        {
            switch (type)
            {
                // Both the object-left and object-removed detectors offer the same two triggers in
                // the same order, left first and removed second.
                case AnalyticsDetectorType.ObjectLeft:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new ObjectLeftTrigger(),
                        new ObjectRemovedTrigger()
                    };
                case AnalyticsDetectorType.ObjectRemoved:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new ObjectLeftTrigger(),
                        new ObjectRemovedTrigger(),
                    };
                // Stacked case labels: RcCrossLine gets exactly the list of CrossLine, line
                // crossed in followed by line crossed out, and the other Rc pairs below work the
                // same way.
                case AnalyticsDetectorType.CrossLine:
                case AnalyticsDetectorType.RcCrossLine:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new LineCrossedInTrigger(0),
                        new LineCrossedOutTrigger(0)
                    };
                case AnalyticsDetectorType.Intrusion:
                case AnalyticsDetectorType.RcIntrusion:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new IntrusionEnteredTrigger(0),
                        new IntrusionExitedTrigger(0)
                    };
                // The activity detector lists the inactive trigger first and the active trigger
                // second, each with argument 0.
                case AnalyticsDetectorType.Activity:
                    return new List<AnalyticsEventTrigger>
                    {
                        new ZoneInactiveTrigger(0),
                        new ZoneActiveTrigger(0)
                    };
                // The face detector offers only FaceDetectedTrigger; face recognition is a
                // separate detector type that offers RecognitionTrigger instead.
                case AnalyticsDetectorType.Face:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new FaceDetectedTrigger()
                    };
                case AnalyticsDetectorType.Human:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new HumanDetectedTrigger()
                    };
                case AnalyticsDetectorType.Counter:
                case AnalyticsDetectorType.RcCounter:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new CounterInTrigger(),
                        new CounterOutTrigger()
                    };
                case AnalyticsDetectorType.Fire:
                case AnalyticsDetectorType.RcFire:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new FireDetectedTrigger()
                    };
                case AnalyticsDetectorType.Smoke:
                case AnalyticsDetectorType.RcSmoke:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new SmokeDetectedTrigger()
                    };
                // One speed detector supplies three triggers: low speed, high speed and wrong
                // direction.
                case AnalyticsDetectorType.Speed:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new LowSpeedDetectedTrigger(),
                        new HighSpeedDetectedTrigger(),
                        new WrongDirectionTrigger()
                    };
                case AnalyticsDetectorType.HiddenFace:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new FaceHiddenTrigger()
                    };
                case AnalyticsDetectorType.LoudSound:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new LoudSoundDetectedTrigger()
                    };
                case AnalyticsDetectorType.FaceRecognition:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new RecognitionTrigger(new NotRecognizedSettings())
                    };
                case AnalyticsDetectorType.WagonRecognition:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new WagonNumberRecognizedTrigger(new WagonRecognitionSettings())
                    };
                // Gives the same trigger set as WagonRecognition.
                case AnalyticsDetectorType.WagonPlateCore:
                   return new List<AnalyticsEventTrigger>()
                    {
                        new WagonNumberRecognizedTrigger(new WagonRecognitionSettings())
                    };
                case AnalyticsDetectorType.LicensePlateRecognition:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new LicensePlateRecognitionTrigger(new NumberNotRecognizedSettings())
                    };
                // Motion offers no triggers here, unlike RcMotion; Array.Empty returns a cached
                // zero-length array, so these cases allocate nothing.
                case AnalyticsDetectorType.Motion:
                    return Array.Empty<AnalyticsEventTrigger>();
                case AnalyticsDetectorType.Heatmap:
                    return Array.Empty<AnalyticsEventTrigger>();
                // Sabotage splits into separate defocus, flash and darken triggers, while
                // RcSabotage offers one SabotageDetectedEventTrigger.
                case AnalyticsDetectorType.Sabotage:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new DefocusTrigger(),
                        new FlashTrigger(),
                        new DarkenTrigger()
                    };
                case AnalyticsDetectorType.RcSabotage:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new SabotageDetectedEventTrigger()
                    };
                // The upload detector offers the total mass trigger and the object amount trigger.
                case AnalyticsDetectorType.UploadDetector:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new MaxTotalMassTrigger(),
                        new MaxObjectsAmountTrigger(),
                    };
                case AnalyticsDetectorType.Weapon:
                case AnalyticsDetectorType.RcWeapon:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new WeaponDetectedTrigger()
                    };
                // Only the maximum volume, area and height triggers are offered here, though the
                // event type factory can also build the minimum ones.
                case AnalyticsDetectorType.Volume3d:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new MaxVolumeViolatedEventTrigger(),
                        new MaxAreaViolatedEventTrigger(),
                        new MaxHeightViolatedEventTrigger()

                    };
                case AnalyticsDetectorType.PersonalControl:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new NoFaceMaskTrigger()
                    };
                case AnalyticsDetectorType.ZoneControl:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new HumanInDangerTrigger()
                    };
                    case AnalyticsDetectorType.CoverallsControl:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new NoTopCoverallsTrigger(),
                        new NoBottomCoverallsTrigger()
                    };
                // Both room control variants give the maximum object trigger followed by the
                // obstacle appeared trigger.
                case AnalyticsDetectorType.RoomControl:
                case AnalyticsDetectorType.RoomControl3D:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new MaxObjectViolatedTrigger(),
                        new ObstacleAppearedTrigger()
                    };
                case AnalyticsDetectorType.DeviceControl:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new DeviceActivatedTrigger(),
                        new DeviceInactivatedTrigger()
                    };
                // Uses TextMatchTrigger's parameterless constructor, whereas the event type
                // overload passes a ContainsWildcardSettings, so the two factories build this
                // trigger differently.
                case AnalyticsDetectorType.QRCodes:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new TextMatchTrigger()
                    };
                case AnalyticsDetectorType.SmokingControl:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new SmokingDetectedTrigger()
                    };
                // Offers one trigger per object class, ten in all, starting with the same
                // HumanDetectedTrigger class that the Human detector offers alone.
                case AnalyticsDetectorType.ObjectClassDetector:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new HumanDetectedTrigger(),
                        new VehicleDetectedTrigger(),
                        new MotobikeDetectedTrigger(),
                        new BicycleDetectedTrigger(),
                        new BusDetectedTrigger(),
                        new TrainDetectedTrigger(),
                        new PetDetectedTrigger(),
                        new BirdDetectedTrigger(),
                        new StockDetectedTrigger(),
                        new AirplaneDetectedTrigger()
                    };
                case AnalyticsDetectorType.HardhatControl:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new NoHardhatDetectedTrigger()
                    };

                // QR verification, like Motion and Heatmap, offers no triggers.
                case AnalyticsDetectorType.QRVerification:
                    return Array.Empty<AnalyticsEventTrigger>();

                case AnalyticsDetectorType.GestureDetector:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new GestureReactionEventTrigger()
                    };
                // ObjectCounterDetector offers only the maximum class trigger, while
                // RcClassCounterDetector lists the maximum one and then the minimum one.
                case AnalyticsDetectorType.ObjectCounterDetector:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new MaxClassViolatedEventTrigger()
                    };
                // Gives the same trigger set as LicensePlateRecognition.
                case AnalyticsDetectorType.AutoPlateCore:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new LicensePlateRecognitionTrigger(new NumberNotRecognizedSettings())
                    };
                // Gives the same trigger set as LicensePlateRecognition.
                case AnalyticsDetectorType.Plate:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new LicensePlateRecognitionTrigger(new NumberNotRecognizedSettings())
                    };
                case AnalyticsDetectorType.PoseDetector:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new PoseDetectedEventTrigger()
                    };
                case AnalyticsDetectorType.LoiteringDetector:
                case AnalyticsDetectorType.RcLoiteringDetector:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new HumanLoiteringEventTrigger()
                    };
                // Ten triggers, one for each piece of protective equipment found missing.
                case AnalyticsDetectorType.ProtectiveEquipmentDetector:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new NoGlassesDetectedEventTrigger(),
                        new NoRespiratorDetectedEventTrigger(),
                        new NoGlovesDetectedEventTrigger(),
                        new NoBootsDetectedEventTrigger(),
                        new NoGasMaskDetectedEventTrigger(),
                        new NoBabushkaDetectedEventTrigger(),
                        new NoHeadphonesDetectedEventTrigger(),
                        new NoHelmetDetectedEventTrigger(),
                        new NoSafetyRopeDetectedEventTrigger(),
                        new NoCapDetectedEventTrigger()
                    };
                // Seven triggers, one for each kind of item found.
                case AnalyticsDetectorType.ItemsDetector:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new PhoneFoundEventTrigger(),
                        new KnifeFoundEventTrigger(),
                        new GunFoundEventTrigger(),
                        new StickFoundEventTrigger(),
                        new ShockerFoundEventTrigger(),
                        new SprayFoundEventTrigger(),
                        new BackpackFoundEventTrigger()
                    };
                // Four unsafe triggers, one each for arm, leg, head and body.
                case AnalyticsDetectorType.SafetyControl:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new ArmUnsafeEventTrigger(),
                        new LegUnsafeEventTrigger(),
                        new HeadUnsafeEventTrigger(),
                        new BodyUnsafeEventTrigger()
                    };
                // Builds the same Human-class MotionEventTrigger as the MotionEvent case of the
                // event type overload.
                case AnalyticsDetectorType.RcMotion:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new MotionEventTrigger(ObjectClassType.Human)
                    };
                case AnalyticsDetectorType.RcClassCounterDetector:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new MaxClassViolatedEventTrigger(),
                        new MinClassViolatedEventTrigger()

                    };
                // Offers the single ShiftDetectedEventTrigger, the same class that
                // EventTriggerType.ShiftEvent maps to.
                case AnalyticsDetectorType.RcShiftDetector:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new ShiftDetectedEventTrigger()
                    };
                default:
                    // A detector type without a case throws; one with no triggers still needs a
                    // case returning an empty array.
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }
    }
}
