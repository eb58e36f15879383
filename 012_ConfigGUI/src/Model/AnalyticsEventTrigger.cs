using Newtonsoft.Json;
using TelreRex.Analytics.SDK;
using ConfigGUI.ViewModel.EditChannelModules;
using System;
using System.Collections.Generic;

namespace ConfigGUI.Model
{
    /// <summary>
    /// Base for every analytics trigger that automation rules can use. Two triggers count as the
    /// same when their event types match, whatever their settings.
    /// </summary>
    public abstract class AnalyticsEventTrigger : NotifyObject, IAutomationTrigger
    {
        private IAnalyticsEventTriggerSettings _settings;


        /// <summary>
        /// Starts empty. The intrusion subclasses look up settings here by index, so it has to be
        /// filled before SetIndex is called.
        /// </summary>
        [JsonIgnore] public EventTriggerSettingsCollection AvailableSettings { get; } = new EventTriggerSettingsCollection();

        /// <summary>
        /// Subclasses override this with a fixed value. Deserializing then has nothing to assign
        /// for those types, so the type comes from the concrete class.
        /// </summary>
        [JsonProperty] public virtual EventTriggerType EventType { get; }


        /// <summary>
        /// This is the selected setting, and it is written to JSON. Assigning it raises property
        /// change through the base helper.
        /// </summary>
        [JsonProperty]
        public IAnalyticsEventTriggerSettings CurrentSetting
        {
            get => _settings;
            set => RaisePropertyChanged(ref _settings, value);
        }

       

        /// <summary>
        /// Compares by EventType only, so triggers with different settings still count as the same.
        /// A null argument or a non-analytics trigger returns false.
        /// </summary>
        public bool IsTheSame(IAutomationTrigger other)
        {
            if (other is AnalyticsEventTrigger analytics && analytics.EventType == EventType)
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Builds one default trigger for a saved event type. Zone-based triggers start at area 0,
        /// and recognition and text triggers get a default settings object. Any type not listed
        /// here throws, so each new EventTriggerType needs a case.
        /// </summary>
        public static AnalyticsEventTrigger GetAnalyticsEventTrigger(EventTriggerType type)
        {
            switch (type)
            {
                case EventTriggerType.ObjectLeft:
                    return new ObjectLeftTrigger();
                case EventTriggerType.ObjectRemoved:
                    return new ObjectRemovedTrigger();
                case EventTriggerType.LineCrossedIn:
                    return new LineCrossedInTrigger(0);
                case EventTriggerType.LineCrossedOut:
                    return new LineCrossedOutTrigger(0);
                case EventTriggerType.IntrusionEntered:
                    return new IntrusionEnteredTrigger(0);
                case EventTriggerType.IntrusionExited:
                    return new IntrusionExitedTrigger(0);
                case EventTriggerType.FaceRecognition:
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
                    // The text trigger starts with an empty wildcard pattern.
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
                    // The motion trigger is created for the Man class, the same as in the
                    // BiometricAnalysis case of the detector overload.
                    return new MotionEventTrigger(ObjectClassType.Man);
				case EventTriggerType.ShiftEvent:
                    return new ShiftDetectedEventTrigger();
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        /// <summary>
        /// Lists the triggers that a detector kind can raise. Every call returns new instances, so
        /// callers can change them without touching other lists. Kinds with no events return an
        /// empty array instead of throwing, and unknown kinds throw.
        /// </summary>
        public static IReadOnlyList<AnalyticsEventTrigger> GetAnalyticsEventTrigger(AnalyticsDetectorType type)
        {
            switch (type)
            {
                case AnalyticsDetectorType.AbandonedObject:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new ObjectLeftTrigger(),
                        new ObjectRemovedTrigger()
                    };
                case AnalyticsDetectorType.MovingObject:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new ObjectLeftTrigger(),
                        new ObjectRemovedTrigger(),
                    };
                // Both line detector variants share the same in and out pair, each starting at
                // area 0.
                case AnalyticsDetectorType.LineCrossing:
                case AnalyticsDetectorType.LineCrossingVector:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new LineCrossedInTrigger(0),
                        new LineCrossedOutTrigger(0)
                    };
                // Both motion detector variants offer the intrusion pair, reading area 0 by
                // default.
                case AnalyticsDetectorType.MotionDetection:
                case AnalyticsDetectorType.MotionDetectionPerson:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new IntrusionEnteredTrigger(0),
                        new IntrusionExitedTrigger(0)
                    };
                case AnalyticsDetectorType.RegionInterest:
                    return new List<AnalyticsEventTrigger>
                    {
                        new ZoneInactiveTrigger(0),
                        new ZoneActiveTrigger(0)
                    };
                case AnalyticsDetectorType.FaceDetection:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new FaceDetectedTrigger()
                    };
                case AnalyticsDetectorType.PeopleDetection:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new HumanDetectedTrigger()
                    };
                case AnalyticsDetectorType.Counter:
                case AnalyticsDetectorType.CounterCamera:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new CounterInTrigger(),
                        new CounterOutTrigger()
                    };
                case AnalyticsDetectorType.FireDetection:
                case AnalyticsDetectorType.FireDetectionFilter:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new FireDetectedTrigger()
                    };
                case AnalyticsDetectorType.SmokeDetection:
                case AnalyticsDetectorType.SmokeDetectionFilter:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new SmokeDetectedTrigger()
                    };
                case AnalyticsDetectorType.SpeedControl:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new LowSpeedDetectedTrigger(),
                        new HighSpeedDetectedTrigger(),
                        new WrongDirectionTrigger()
                    };
                case AnalyticsDetectorType.FaceHiding:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new FaceHiddenTrigger()
                    };
                case AnalyticsDetectorType.Sound:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new LoudSoundDetectedTrigger()
                    };
                case AnalyticsDetectorType.FaceRecognition:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new RecognitionTrigger(new NotRecognizedSettings())
                    };
                case AnalyticsDetectorType.TrainNumberRecognition:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new WagonNumberRecognizedTrigger(new WagonRecognitionSettings())
                    };
                // Gives the same trigger set as TrainNumberRecognition.
                case AnalyticsDetectorType.PersonTypeClassification:
                   return new List<AnalyticsEventTrigger>()
                    {
                        new WagonNumberRecognizedTrigger(new WagonRecognitionSettings())
                    };
                case AnalyticsDetectorType.LicensePlateRecognitionEU:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new LicensePlateRecognitionTrigger(new NumberNotRecognizedSettings())
                    };
                // The detector kinds that return Array.Empty here raise no automation triggers. An
                // empty list is a valid result.
                case AnalyticsDetectorType.ObjectClassification:
                    return Array.Empty<AnalyticsEventTrigger>();
                case AnalyticsDetectorType.SceneChangeDetection:
                    return Array.Empty<AnalyticsEventTrigger>();
                case AnalyticsDetectorType.VideoContentMonitoring:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new DefocusTrigger(),
                        new FlashTrigger(),
                        new DarkenTrigger()
                    };
                case AnalyticsDetectorType.VideoTampering:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new SabotageDetectedEventTrigger()
                    };
                case AnalyticsDetectorType.ObjectCounting:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new MaxTotalMassTrigger(),
                        new MaxObjectsAmountTrigger(),
                    };
                // This trigger type has no case in the EventTriggerType factory above, so it
                // cannot be rebuilt from a saved event type through that method.
                case AnalyticsDetectorType.ObjectsDiscovery:
                case AnalyticsDetectorType.WeaponsDetection:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new WeaponDetectedTrigger()
                    };
                case AnalyticsDetectorType.DimensionMeasurement:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new MaxVolumeViolatedEventTrigger(),
                        new MaxAreaViolatedEventTrigger(),
                        new MaxHeightViolatedEventTrigger()

                    };
                case AnalyticsDetectorType.NoProtectiveMaskDetection:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new NoFaceMaskTrigger()
                    };
                case AnalyticsDetectorType.RedZone:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new HumanInDangerTrigger()
                    };
                    case AnalyticsDetectorType.UniformPresence:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new NoTopCoverallsTrigger(),
                        new NoBottomCoverallsTrigger()
                    };
                case AnalyticsDetectorType.ObjectMonitoring:
                case AnalyticsDetectorType.ObjectMonitoringFilter:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new MaxObjectViolatedTrigger(),
                        new ObstacleAppearedTrigger()
                    };
                case AnalyticsDetectorType.EquipmentMonitoring:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new DeviceActivatedTrigger(),
                        new DeviceInactivatedTrigger()
                    };
                // Unlike the event-type factory, this uses the parameterless constructor, so no
                // wildcard settings object is passed in.
                case AnalyticsDetectorType.TextRecognition:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new TextMatchTrigger()
                    };
                case AnalyticsDetectorType.CigaretteDetection:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new SmokingDetectedTrigger()
                    };
                case AnalyticsDetectorType.ClassDetection:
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
                case AnalyticsDetectorType.HelmetDetection:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new NoHardhatDetectedTrigger()
                    };

                case AnalyticsDetectorType.LicensePlateRecognitionKZ:
                    return Array.Empty<AnalyticsEventTrigger>();

                case AnalyticsDetectorType.CiliaDetection:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new GestureReactionEventTrigger()
                    };
                case AnalyticsDetectorType.ScaleDetection:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new MaxClassViolatedEventTrigger()
                    };
                // Gives the same trigger set as LicensePlateRecognitionEU.
                case AnalyticsDetectorType.NllnessDetection:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new LicensePlateRecognitionTrigger(new NumberNotRecognizedSettings())
                    };
                // Gives the same trigger set as LicensePlateRecognitionEU.
                case AnalyticsDetectorType.sleepDetection:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new LicensePlateRecognitionTrigger(new NumberNotRecognizedSettings())
                    };
                case AnalyticsDetectorType.PoseDetection:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new PoseDetectedEventTrigger()
                    };
                case AnalyticsDetectorType.LoiteringDetection:
                case AnalyticsDetectorType.QueueWalking:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new HumanLoiteringEventTrigger()
                    };
                case AnalyticsDetectorType.UniformControl:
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
                case AnalyticsDetectorType.BeltDetection:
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
                case AnalyticsDetectorType.StickerDetection:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new ArmUnsafeEventTrigger(),
                        new LegUnsafeEventTrigger(),
                        new HeadUnsafeEventTrigger(),
                        new BodyUnsafeEventTrigger()
                    };
                case AnalyticsDetectorType.BiometricAnalysis:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new MotionEventTrigger(ObjectClassType.Man)
                    };
                case AnalyticsDetectorType.ControlCount:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new MaxClassViolatedEventTrigger(),
                        new MinClassViolatedEventTrigger()

                    };
                case AnalyticsDetectorType.GestureDetector:
                    return Array.Empty<AnalyticsEventTrigger>();
                case AnalyticsDetectorType.SiteControl:
                    return new List<AnalyticsEventTrigger>()
                    {
                        new ShiftDetectedEventTrigger()
                    };
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }
    }
}
