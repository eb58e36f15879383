/*
 * Translates between the SDK's detector enum and the GUI's module enum, and answers per-module
 * questions: which engine name a module gets, what text it shows, and whether it may run on the
 * random-demo or the ARM RockChip engine. The two conversions are hand-kept mirror-image switches,
 * so a detector kind added to one must be added to the other or the round trip throws.
 * GetEngineName, CanUseRandomDemo and CanUseRockChip each decide on their own and do not consult
 * one another. All state is static and read-only, filled once at type initialization, so the
 * methods can be called in any order.
 */
using System;
using System.ComponentModel;
using System.Linq;
using ConfigGUI.ViewModel.EditChannelModules;
using TelreRex.Analytics.SDK;
// ReSharper disable InconsistentNaming

namespace ConfigGUI.Model.Analytics;

/// <summary>
/// Stateless static helper; every member is either a pure switch or a lookup in an array built
/// once, so results depend only on the arguments.
/// </summary>
public static class AnalyticsHelper
{
    public const string RandomDemoEngineName = "RandomDemo";
    /// <summary>
    /// Returned by GetEngineName's default arm when isArm is true. Modules with a dedicated engine
    /// never get it, even on ARM.
    /// </summary>
    public const string RockChipEngineName = "TelreRexRC";

    /// <summary>
    /// Modules that need a dedicated engine are matched first and ignore isArm. Every other kind,
    /// including Unknow and any value outside the listed cases, falls to the default arm. So isArm
    /// only decides between RockChipEngineName and "TelreRex" for those remaining kinds. A new
    /// module kind that needs its own engine must be added here, or it silently lands on the
    /// default.
    /// </summary>
    public static string GetEngineName(AnaliticsModuleType moduleType, bool isArm) =>
        moduleType switch
        {
            AnaliticsModuleType.LoudSound => "DalviNix",
            AnaliticsModuleType.FaceRecognition => "3DiVi",
            AnaliticsModuleType.RcFaceRecognition => "3DiVi",
            AnaliticsModuleType.WagonRecognition => "IntLab",
            AnaliticsModuleType.LicensePlateRecognition => "IntLab",
            AnaliticsModuleType.Volume3d => "TelreRex 3D",
            AnaliticsModuleType.RoomControl3D => "TelreRex 3D",
            AnaliticsModuleType.AutoPlateCore => "PlateCore",
            AnaliticsModuleType.WagonPlateCore => "PlateCore",
            _ => isArm ? RockChipEngineName : "TelreRex"
        };

    /// <summary>
    /// Maps an SDK detector type to the GUI module type, one arm per name. Most names match
    /// exactly, with two exceptions: ObjectCounterDetector becomes ClassCounterDetector, and
    /// Unknown becomes Unknow. Any detector value without an arm, such as a kind added to the SDK
    /// later or an undefined integer cast to the enum, throws ArgumentOutOfRangeException instead
    /// of falling back to Unknow. Every arm here has a matching reverse arm in
    /// ConvertBackDetectorsType, so converting forward then back returns the input.
    /// </summary>
    public static AnaliticsModuleType ConvertDetectorsType(AnalyticsDetectorType detectorType) =>
        detectorType switch
        {
            AnalyticsDetectorType.Motion => AnaliticsModuleType.Motion,
            AnalyticsDetectorType.ObjectLeft => AnaliticsModuleType.ObjectLeft,
            AnalyticsDetectorType.ObjectRemoved => AnaliticsModuleType.ObjectRemoved,
            AnalyticsDetectorType.CrossLine => AnaliticsModuleType.CrossLine,
            AnalyticsDetectorType.RcCrossLine => AnaliticsModuleType.RcCrossLine,
            AnalyticsDetectorType.Intrusion => AnaliticsModuleType.Intrusion,
            AnalyticsDetectorType.RcIntrusion => AnaliticsModuleType.RcIntrusion,
            AnalyticsDetectorType.Sabotage => AnaliticsModuleType.Sabotage,
            AnalyticsDetectorType.RcSabotage => AnaliticsModuleType.RcSabotage,
            AnalyticsDetectorType.Face => AnaliticsModuleType.Face,
            AnalyticsDetectorType.Human => AnaliticsModuleType.Human,
            AnalyticsDetectorType.Heatmap => AnaliticsModuleType.Heatmap,
            AnalyticsDetectorType.Counter => AnaliticsModuleType.Counter,
            AnalyticsDetectorType.RcCounter => AnaliticsModuleType.RcCounter,
            AnalyticsDetectorType.Fire => AnaliticsModuleType.Fire,
            AnalyticsDetectorType.RcFire => AnaliticsModuleType.RcFire,
            AnalyticsDetectorType.Smoke => AnaliticsModuleType.Smoke,
            AnalyticsDetectorType.RcSmoke => AnaliticsModuleType.RcSmoke,
            AnalyticsDetectorType.LoudSound => AnaliticsModuleType.LoudSound,
            AnalyticsDetectorType.Speed => AnaliticsModuleType.Speed,
            AnalyticsDetectorType.FaceRecognition => AnaliticsModuleType.FaceRecognition,
            AnalyticsDetectorType.RcFaceRecognition => AnaliticsModuleType.RcFaceRecognition,
            AnalyticsDetectorType.HiddenFace => AnaliticsModuleType.HiddenFace,
            AnalyticsDetectorType.Activity => AnaliticsModuleType.Activity,
            AnalyticsDetectorType.LicensePlateRecognition => AnaliticsModuleType.LicensePlateRecognition,
            AnalyticsDetectorType.Plate => AnaliticsModuleType.Plate,
            AnalyticsDetectorType.WagonRecognition => AnaliticsModuleType.WagonRecognition,
            AnalyticsDetectorType.Object => AnaliticsModuleType.Object,
            AnalyticsDetectorType.RoomControl => AnaliticsModuleType.RoomControl,
            AnalyticsDetectorType.DeviceControl => AnaliticsModuleType.DeviceControl,
            AnalyticsDetectorType.PersonalControl => AnaliticsModuleType.PersonalControl,
            AnalyticsDetectorType.ZoneControl => AnaliticsModuleType.ZoneControl,
            AnalyticsDetectorType.QRCodes => AnaliticsModuleType.QRCodes,
            AnalyticsDetectorType.QRVerification => AnaliticsModuleType.QRVerification,
            AnalyticsDetectorType.SmokingControl => AnaliticsModuleType.SmokingControl,
            AnalyticsDetectorType.Weapon => AnaliticsModuleType.Weapon,
            AnalyticsDetectorType.RcWeapon => AnaliticsModuleType.RcWeapon,
            AnalyticsDetectorType.ObjectClassDetector => AnaliticsModuleType.ObjectClassDetector,
            AnalyticsDetectorType.HardhatControl => AnaliticsModuleType.HardhatControl,
            AnalyticsDetectorType.CoverallsControl => AnaliticsModuleType.CoverallsControl,
            AnalyticsDetectorType.Volume3d => AnaliticsModuleType.Volume3d,
            AnalyticsDetectorType.PoseDetector => AnaliticsModuleType.PoseDetector,
            AnalyticsDetectorType.GestureDetector => AnaliticsModuleType.GestureDetector,
            AnalyticsDetectorType.ObjectCounterDetector => AnaliticsModuleType.ClassCounterDetector,
            AnalyticsDetectorType.LoiteringDetector => AnaliticsModuleType.LoiteringDetector,
            AnalyticsDetectorType.ProtectiveEquipmentDetector => AnaliticsModuleType.ProtectiveEquipmentDetector,
            AnalyticsDetectorType.ItemsDetector => AnaliticsModuleType.ItemsDetector,
            AnalyticsDetectorType.RoomControl3D => AnaliticsModuleType.RoomControl3D,
            AnalyticsDetectorType.SafetyControl => AnaliticsModuleType.SafetyControl,
            AnalyticsDetectorType.AutoPlateCore => AnaliticsModuleType.AutoPlateCore,
            AnalyticsDetectorType.WagonPlateCore => AnaliticsModuleType.WagonPlateCore,
            AnalyticsDetectorType.RcLoiteringDetector => AnaliticsModuleType.RcLoiteringDetector,
            AnalyticsDetectorType.RcMotion => AnaliticsModuleType.RcMotion,
            AnalyticsDetectorType.RcClassCounterDetector => AnaliticsModuleType.RcClassCounterDetector,
            AnalyticsDetectorType.UploadDetector => AnaliticsModuleType.UploadDetector,
            AnalyticsDetectorType.UploadDetector3D => AnaliticsModuleType.UploadDetector3D,
            AnalyticsDetectorType.RcShiftDetector => AnaliticsModuleType.RcShiftDetector,
            AnalyticsDetectorType.Unknown => AnaliticsModuleType.Unknow,
            _ => throw new ArgumentOutOfRangeException(nameof(detectorType), detectorType, null)
        };

    /// <summary>
    /// Extension-method inverse of ConvertDetectorsType, with the same pairs reversed.
    /// ClassCounterDetector goes back to ObjectCounterDetector and Unknow to Unknown. A module
    /// value with no arm throws ArgumentOutOfRangeException. For example, a module kind defined in
    /// the GUI enum but never added here fails at this point even though CanUseRockChip would
    /// accept it.
    /// </summary>
    public static AnalyticsDetectorType ConvertBackDetectorsType(this AnaliticsModuleType e) =>
        e switch
        {
            AnaliticsModuleType.CrossLine => AnalyticsDetectorType.CrossLine,
            AnaliticsModuleType.RcCrossLine => AnalyticsDetectorType.RcCrossLine,
            AnaliticsModuleType.Intrusion => AnalyticsDetectorType.Intrusion,
            AnaliticsModuleType.RcIntrusion => AnalyticsDetectorType.RcIntrusion,
            AnaliticsModuleType.ObjectLeft => AnalyticsDetectorType.ObjectLeft,
            AnaliticsModuleType.Face => AnalyticsDetectorType.Face,
            AnaliticsModuleType.Human => AnalyticsDetectorType.Human,
            AnaliticsModuleType.ObjectRemoved => AnalyticsDetectorType.ObjectRemoved,
            AnaliticsModuleType.Sabotage => AnalyticsDetectorType.Sabotage,
            AnaliticsModuleType.RcSabotage => AnalyticsDetectorType.RcSabotage,
            AnaliticsModuleType.Motion => AnalyticsDetectorType.Motion,
            AnaliticsModuleType.Heatmap => AnalyticsDetectorType.Heatmap,
            AnaliticsModuleType.Counter => AnalyticsDetectorType.Counter,
            AnaliticsModuleType.RcCounter => AnalyticsDetectorType.RcCounter,
            AnaliticsModuleType.Fire => AnalyticsDetectorType.Fire,
            AnaliticsModuleType.RcFire => AnalyticsDetectorType.RcFire,
            AnaliticsModuleType.Smoke => AnalyticsDetectorType.Smoke,
            AnaliticsModuleType.RcSmoke => AnalyticsDetectorType.RcSmoke,
            AnaliticsModuleType.LoudSound => AnalyticsDetectorType.LoudSound,
            AnaliticsModuleType.Speed => AnalyticsDetectorType.Speed,
            AnaliticsModuleType.FaceRecognition => AnalyticsDetectorType.FaceRecognition,
            AnaliticsModuleType.RcFaceRecognition => AnalyticsDetectorType.RcFaceRecognition,
            AnaliticsModuleType.HiddenFace => AnalyticsDetectorType.HiddenFace,
            AnaliticsModuleType.Activity => AnalyticsDetectorType.Activity,
            AnaliticsModuleType.LicensePlateRecognition => AnalyticsDetectorType.LicensePlateRecognition,
            AnaliticsModuleType.Plate => AnalyticsDetectorType.Plate,
            AnaliticsModuleType.WagonRecognition => AnalyticsDetectorType.WagonRecognition,
            AnaliticsModuleType.Object => AnalyticsDetectorType.Object,
            AnaliticsModuleType.RoomControl => AnalyticsDetectorType.RoomControl,
            AnaliticsModuleType.DeviceControl => AnalyticsDetectorType.DeviceControl,
            AnaliticsModuleType.PersonalControl => AnalyticsDetectorType.PersonalControl,
            AnaliticsModuleType.ZoneControl => AnalyticsDetectorType.ZoneControl,
            AnaliticsModuleType.QRCodes => AnalyticsDetectorType.QRCodes,
            AnaliticsModuleType.QRVerification => AnalyticsDetectorType.QRVerification,
            AnaliticsModuleType.SmokingControl => AnalyticsDetectorType.SmokingControl,
            AnaliticsModuleType.Weapon => AnalyticsDetectorType.Weapon,
            AnaliticsModuleType.RcWeapon => AnalyticsDetectorType.RcWeapon,
            AnaliticsModuleType.ObjectClassDetector => AnalyticsDetectorType.ObjectClassDetector,
            AnaliticsModuleType.HardhatControl => AnalyticsDetectorType.HardhatControl,
            AnaliticsModuleType.CoverallsControl => AnalyticsDetectorType.CoverallsControl,
            AnaliticsModuleType.Volume3d => AnalyticsDetectorType.Volume3d,
            AnaliticsModuleType.PoseDetector => AnalyticsDetectorType.PoseDetector,
            AnaliticsModuleType.GestureDetector => AnalyticsDetectorType.GestureDetector,
            AnaliticsModuleType.ClassCounterDetector => AnalyticsDetectorType.ObjectCounterDetector,
            AnaliticsModuleType.LoiteringDetector => AnalyticsDetectorType.LoiteringDetector,
            AnaliticsModuleType.ProtectiveEquipmentDetector => AnalyticsDetectorType.ProtectiveEquipmentDetector,
            AnaliticsModuleType.ItemsDetector => AnalyticsDetectorType.ItemsDetector,
            AnaliticsModuleType.RoomControl3D => AnalyticsDetectorType.RoomControl3D,
            AnaliticsModuleType.SafetyControl => AnalyticsDetectorType.SafetyControl,
            AnaliticsModuleType.AutoPlateCore => AnalyticsDetectorType.AutoPlateCore,
            AnaliticsModuleType.WagonPlateCore => AnalyticsDetectorType.WagonPlateCore,
            AnaliticsModuleType.RcLoiteringDetector => AnalyticsDetectorType.RcLoiteringDetector,
            AnaliticsModuleType.RcMotion => AnalyticsDetectorType.RcMotion,
            AnaliticsModuleType.RcClassCounterDetector => AnalyticsDetectorType.RcClassCounterDetector,
            AnaliticsModuleType.UploadDetector => AnalyticsDetectorType.UploadDetector,
            AnaliticsModuleType.UploadDetector3D => AnalyticsDetectorType.UploadDetector3D,
            AnaliticsModuleType.RcShiftDetector => AnalyticsDetectorType.RcShiftDetector,
            AnaliticsModuleType.Unknow => AnalyticsDetectorType.Unknown,
            _ => throw new ArgumentOutOfRangeException(nameof(e), e, null)
        };

    /// <summary>
    /// Returns the text of the DescriptionAttribute on the enum member, or the member's name when
    /// it has none. For example, a member without the attribute comes back as its identifier.
    /// </summary>
    public static string GetDescription(AnaliticsModuleType enumValue)
    {
        // Reflection finds the field by the value's name. A value that is not a defined member
        // (say, 999 cast to the enum) names no field, so GetField returns null and the method
        // returns "999".
        var fi = typeof(AnaliticsModuleType).GetField(enumValue.ToString());
        // The null-conditional operator keeps a missing field from throwing; inherit is false, so
        // only attributes placed directly on the member count. If several are present,
        // FirstOrDefault takes the first one.
        var attribute = fi?.GetCustomAttributes(typeof(DescriptionAttribute), false)
            .OfType<DescriptionAttribute>()
            .FirstOrDefault();

        // With no attribute, the enum name is returned as-is. Callers therefore always get a
        // non-null string.
        return attribute != null ? attribute.Description : enumValue.ToString();
    }

    /// <summary>
    /// Whitelist read only by CanUseRandomDemo. Membership is independent of the engine
    /// GetEngineName picks. For example, Volume3d is listed here while GetEngineName maps it to
    /// "TelreRex 3D", and RcFaceRecognition, FaceRecognition and LoudSound are absent. Contains is
    /// a linear scan over a few dozen entries, and order does not matter.
    /// </summary>
    private static readonly AnaliticsModuleType[] ModulesWithRandomDemo =
    [
        AnaliticsModuleType.Counter,
        AnaliticsModuleType.RcCounter,
        AnaliticsModuleType.CoverallsControl,
        AnaliticsModuleType.CrossLine,
        AnaliticsModuleType.RcCrossLine,
        AnaliticsModuleType.DeviceControl,
        AnaliticsModuleType.HiddenFace,
        AnaliticsModuleType.Human,
        AnaliticsModuleType.Intrusion,
        AnaliticsModuleType.RcIntrusion,
        AnaliticsModuleType.LicensePlateRecognition,
        AnaliticsModuleType.Object,
        AnaliticsModuleType.PersonalControl,
        AnaliticsModuleType.Plate,
        AnaliticsModuleType.QRCodes,
        AnaliticsModuleType.QRVerification,
        AnaliticsModuleType.RoomControl,
        AnaliticsModuleType.Speed,
        AnaliticsModuleType.WagonRecognition,
        AnaliticsModuleType.WagonPlateCore,
        AnaliticsModuleType.Weapon,
        AnaliticsModuleType.RcWeapon,
        AnaliticsModuleType.ZoneControl,
        AnaliticsModuleType.Volume3d,
        AnaliticsModuleType.GestureDetector,
        AnaliticsModuleType.PoseDetector,
        AnaliticsModuleType.ClassCounterDetector,
        AnaliticsModuleType.LoiteringDetector,
        AnaliticsModuleType.ProtectiveEquipmentDetector,
        AnaliticsModuleType.ItemsDetector,
        AnaliticsModuleType.RoomControl3D,
        AnaliticsModuleType.SafetyControl,
        AnaliticsModuleType.RcSabotage,
        AnaliticsModuleType.RcLoiteringDetector,
        AnaliticsModuleType.RcMotion,
        AnaliticsModuleType.RcClassCounterDetector,
        AnaliticsModuleType.RcShiftDetector,
    ];

    /// <summary>
    /// Snapshot of every defined member, taken once when the type initializes. CanUseRockChip uses
    /// it to reject integer values that were cast to the enum but are not defined members.
    /// </summary>
    private static AnaliticsModuleType[] AllModules { get; } = Enum.GetValues(typeof(AnaliticsModuleType))
        .Cast<AnaliticsModuleType>()
        .ToArray();

    /// <summary>
    /// True only for values in ModulesWithRandomDemo; every other value, including Unknow and
    /// undefined casts, gives false.
    /// </summary>
    public static bool CanUseRandomDemo(AnaliticsModuleType moduleType) => ModulesWithRandomDemo.Contains(moduleType);

    /// <summary>
    /// All three conditions must hold: the host is ARM, the value is a defined member, and it is
    /// not RcFaceRecognition. For example, (Motion, true) gives true, (Motion, false) gives false,
    /// and ((AnaliticsModuleType)999, true) gives false because AllModules lacks it. Unknow and
    /// FaceRecognition pass on ARM, so this check does not follow GetEngineName, which still
    /// returns "3DiVi" for FaceRecognition.
    /// </summary>
    public static bool CanUseRockChip(AnaliticsModuleType moduleType, bool isArm) =>
        isArm && AllModules.Contains(moduleType) && moduleType != AnaliticsModuleType.RcFaceRecognition;
    
}
