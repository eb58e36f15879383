/*
 * Maps each concrete detector settings class to its AnalyticsDetectorType value through a fixed
 * lookup table. GetDetectorType reads the runtime type of the settings object it is given and
 * looks it up in that table, and throws when the type has no entry. The table is built once when
 * the class is first used and is only read afterwards. A new settings class therefore needs its
 * own entry here, or every lookup for it fails.
 */
using System;
using System.Collections.Generic;

namespace TelreRex.Analytics.SDK
{
    public static class DetectorTypes
    {
        /// <summary>
        /// Keys are exact runtime types, not base types, so a class derived from one of these
        /// settings types gets no match unless it has its own entry. The indexer-style initializer
        /// means a key listed twice would quietly keep the later value instead of throwing.
        /// UnknownDetectorSettings is mapped like any other type and is not a fallback for unlisted
        /// ones.
        /// </summary>
        private static readonly IReadOnlyDictionary<Type, AnalyticsDetectorType> Mapping =
            new Dictionary<Type, AnalyticsDetectorType>
            {
                [typeof(FaceDetectorSettings)] = AnalyticsDetectorType.Face,
                [typeof(HardhatControlDetectorSettings)] = AnalyticsDetectorType.HardhatControl,
                [typeof(HumanDetectorSettings)] = AnalyticsDetectorType.Human,
                [typeof(ObjectDetectorSettings)] = AnalyticsDetectorType.Object,
                [typeof(FaceRecognizerSettings)] = AnalyticsDetectorType.FaceRecognition,
                [typeof(RcFaceRecognizerSettings)] = AnalyticsDetectorType.RcFaceRecognition,
                [typeof(IntrusionDetectorSettings)] = AnalyticsDetectorType.Intrusion,
                [typeof(RcIntrusionDetectorSettings)] = AnalyticsDetectorType.RcIntrusion,
                [typeof(CrossLineDetectorSettings)] = AnalyticsDetectorType.CrossLine,
                [typeof(RcCrossLineDetectorSettings)] = AnalyticsDetectorType.RcCrossLine,
                [typeof(ObjectLeftDetectorSettings)] = AnalyticsDetectorType.ObjectLeft,
                [typeof(ObjectRemovedDetectorSettings)] = AnalyticsDetectorType.ObjectRemoved,
                [typeof(SabotageDetectorSettings)] = AnalyticsDetectorType.Sabotage,
                [typeof(RcSabotageDetectorSettings)] = AnalyticsDetectorType.RcSabotage,
                [typeof(HeatmapDetectorSettings)] = AnalyticsDetectorType.Heatmap,
                [typeof(MotionDetectorSettings)] = AnalyticsDetectorType.Motion,
                [typeof(CounterDetectorSettings)] = AnalyticsDetectorType.Counter,
                [typeof(RcCounterDetectorSettings)] = AnalyticsDetectorType.RcCounter,
                [typeof(FireDetectorSettings)] = AnalyticsDetectorType.Fire,
                [typeof(RcFireDetectorSettings)] = AnalyticsDetectorType.RcFire,
                [typeof(SmokeDetectorSettings)] = AnalyticsDetectorType.Smoke,
                [typeof(RcSmokeDetectorSettings)] = AnalyticsDetectorType.RcSmoke,
                [typeof(LoudSoundDetectorSettings)] = AnalyticsDetectorType.LoudSound,
                [typeof(SpeedDetectorSettings)] = AnalyticsDetectorType.Speed,
                [typeof(HiddenFaceDetectorSettings)] = AnalyticsDetectorType.HiddenFace,
                [typeof(ActivityDetectorSettings)] = AnalyticsDetectorType.Activity,
                [typeof(LicensePlateRecognitionDetectorSettings)] = AnalyticsDetectorType.LicensePlateRecognition,
                [typeof(PlateDetectorSettings)] = AnalyticsDetectorType.Plate,
                [typeof(WagonRecognitionDetectorSettings)] = AnalyticsDetectorType.WagonRecognition,
                [typeof(RoomControlDetectorSettings)] = AnalyticsDetectorType.RoomControl,
                [typeof(DeviceControlDetectorSettings)] = AnalyticsDetectorType.DeviceControl,
                [typeof(PersonalControlDetectorSettings)] = AnalyticsDetectorType.PersonalControl,
                [typeof(ZoneControlDetectorSettings)] = AnalyticsDetectorType.ZoneControl,
                [typeof(CoverallsControlDetectorSettings)] = AnalyticsDetectorType.CoverallsControl,
                [typeof(QRDetectorSettings)] = AnalyticsDetectorType.QRCodes,
                [typeof(QRVerifierSettings)] = AnalyticsDetectorType.QRVerification,
                [typeof(SmokingControlDetectorSettings)] = AnalyticsDetectorType.SmokingControl,
                [typeof(WeaponDetectorSettings)] = AnalyticsDetectorType.Weapon,
                [typeof(RcWeaponDetectorSettings)] = AnalyticsDetectorType.RcWeapon,
                [typeof(ObjectClassDetectorSettings)] = AnalyticsDetectorType.ObjectClassDetector,
                [typeof(VolumeDetectorSettings3D)] = AnalyticsDetectorType.Volume3d,
                [typeof(PoseDetectorSettings)] = AnalyticsDetectorType.PoseDetector,
                [typeof(GestureDetectorSettings)] = AnalyticsDetectorType.GestureDetector,
                [typeof(ClassCounterDetectorSettings)] = AnalyticsDetectorType.ObjectCounterDetector,
                [typeof(LoiteringDetectorSettings)] = AnalyticsDetectorType.LoiteringDetector,
                [typeof(ProtectiveEquipmentDetectorSettings)] = AnalyticsDetectorType.ProtectiveEquipmentDetector,
                [typeof(ItemsDetectorSettings)] = AnalyticsDetectorType.ItemsDetector,
                [typeof(RoomControlDetectorSettings3D)] = AnalyticsDetectorType.RoomControl3D,
                [typeof(SafetyDetectorSettings)] = AnalyticsDetectorType.SafetyControl,
                [typeof(AutoPlateCoreDetectorSettings)] = AnalyticsDetectorType.AutoPlateCore,
                [typeof(WagonPlateCoreDetectorSettings)] = AnalyticsDetectorType.WagonPlateCore,
                [typeof(RcLoiteringDetectorSettings)] = AnalyticsDetectorType.RcLoiteringDetector,
                [typeof(RcMotionDetectorSettings)] = AnalyticsDetectorType.RcMotion,
                [typeof(RcClassCounterDetectorSettings)] = AnalyticsDetectorType.RcClassCounterDetector,
                [typeof(UploadDetectorSettings)] = AnalyticsDetectorType.UploadDetector,
                [typeof(UploadDetectorSettings3D)] = AnalyticsDetectorType.UploadDetector3D,
                [typeof(RcShiftDetectorSettings)] = AnalyticsDetectorType.RcShiftDetector,
                [typeof(UnknownDetectorSettings)] = AnalyticsDetectorType.Unknown
            };

        /// <summary>
        /// Returns the enum value paired with the exact class of settings; for example, an
        /// RcSmokeDetectorSettings instance yields AnalyticsDetectorType.RcSmoke.
        /// </summary>
        public static AnalyticsDetectorType GetDetectorType(DetectorSettings settings)
        {
            // GetType gives the most derived class rather than the declared DetectorSettings type,
            // and that class is what the table is keyed by; a null argument throws
            // NullReferenceException here, before any lookup.
            var t = settings.GetType();

            // TryGetValue avoids the indexer's KeyNotFoundException, so a missing type is reported
            // by the clearer error below.
            if (Mapping.TryGetValue(t, out var value))
                return value;

            // The message includes the full type name and the exception names the settings
            // parameter, so callers see which class lacks an entry.
            throw new ArgumentException($"Unknown detector: {t}.", nameof(settings));
        }
    }
}
