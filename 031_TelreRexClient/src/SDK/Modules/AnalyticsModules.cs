namespace TelreRex.Client.SDK;

/// <summary>
/// The one instance of each analytics module kind: modules are told apart by reference, so
/// converters, servers and settings all use these.
/// </summary>
public static class AnalyticsModules
{
    public static ActivityDetectorModule ActivityDetector { get; } = new();
    public static CodeDetectorModule CodeDetector { get; } = new();
    public static CoverallsControlDetectorModule CoverallsControlDetector { get; } = new();
    public static CrossLineDetectorModule CrossLineDetector { get; } = new();
    public static DeviceControlDetectorModule DeviceControlDetector { get; } = new();
    public static EquipmentDetectorModule EquipmentDetector { get; } = new();
    public static FaceDetectorModule FaceDetector { get; } = new();
    public static FaceHidingDetectorModule FaceHidingDetector { get; } = new();
    public static FaceRecognitionModule FaceRecognition { get; } = new();
    public static FireDetectorModule FireDetector { get; } = new();
    public static GestureReactionModule GestureDetector { get; } = new();
    public static HardhatControlDetectorModule HardhatControlDetector { get; } = new();
    public static HeatmapModule Heatmap { get; } = new();
    public static HumanDetectorModule HumanDetector { get; } = new();
    public static IntrusionDetectorModule IntrusionDetector { get; } = new();
    public static ItemsDetectorModule ItemsDetector { get; } = new();
    public static LicensePlateRecognitionModule LicensePlateRecognition { get; } = new();
    public static LoiteringDetectorModule LoiteringDetectorModule { get; } = new();
    public static LoudSoundDetectorModule LoudSoundDetector { get; } = new();
    public static MotionDetectorModule MotionDetector { get; } = new();
    public static MultiObjectCounterModule MultiObjectCounterDetector { get; } = new();
    public static NeuroLicensePlateRecognitionModule NeuroLicensePlateRecognition { get; } = new();
    public static ObjectClassDetectorModule ObjectClassDetector { get; } = new();
    public static ObjectDetectorModule ObjectDetector { get; } = new();
    public static ObjectLeftDetectorModule ObjectLeftDetector { get; } = new();
    public static ObjectRemovedDetectorModule ObjectRemovedDetector { get; } = new();
    public static PeopleCounterModule PeopleCounter { get; } = new();
    public static PersonalControlDetectorModule PersonalControlDetector { get; } = new();
    public static PoseDetectorModule PoseDetector { get; } = new();
    public static QrVerificationDetectorModule QRVerificationDetector { get; } = new();
    public static RcCrossLineDetectorModule RcCrossLineDetector { get; } = new();
    public static RcFireDetectorModule RcFireDetector { get; } = new();
    public static RcIntrusionDetectorModule RcIntrusionDetector { get; } = new();
    public static RcPeopleCounterModule RcPeopleCounter { get; } = new();
    public static RcSmokeDetectorModule RcSmokeDetector { get; } = new();
    public static RcWeaponDetectorModule RcWeaponDetector { get; } = new();
    public static RoomControl3DDetectorModule RoomControl3DDetector { get; } = new();
    public static RoomControlDetectorModule RoomControlDetector { get; } = new();
    public static SabotageDetectorModule SabotageDetector { get; } = new();
    public static SafetyDetectorModule SafetyControl { get; } = new();
    public static SmokeDetectorModule SmokeDetector { get; } = new();
    public static SmokingControlModule SmokingControl { get; } = new();
    public static SpeedDirectionModule SpeedDirection { get; } = new();
    public static Volume3DModule Volume3DDetector { get; } = new();
    public static WagonRecognitionModule WagonRecognition { get; } = new();
    public static WeaponDetectorModule WeaponDetector { get; } = new();
    public static ZoneControlDetectorModule ZoneControlDetector { get; } = new();

    /// <summary>
    /// Every module kind.
    /// </summary>
    public static IReadOnlyList<AnalyticsModule> Modules { get; } =
    [
        ActivityDetector, CodeDetector, CoverallsControlDetector, CrossLineDetector, DeviceControlDetector, EquipmentDetector, FaceDetector, FaceHidingDetector, FaceRecognition, FireDetector, GestureDetector, HardhatControlDetector, Heatmap, HumanDetector, IntrusionDetector, ItemsDetector, LicensePlateRecognition, LoiteringDetectorModule, LoudSoundDetector, MotionDetector, MultiObjectCounterDetector, NeuroLicensePlateRecognition, ObjectClassDetector, ObjectDetector, ObjectLeftDetector, ObjectRemovedDetector, PeopleCounter, PersonalControlDetector, PoseDetector, QRVerificationDetector, RcCrossLineDetector, RcFireDetector, RcIntrusionDetector, RcPeopleCounter, RcSmokeDetector, RcWeaponDetector, RoomControl3DDetector, RoomControlDetector, SabotageDetector, SafetyControl, SmokeDetector, SmokingControl, SpeedDirection, Volume3DDetector, WagonRecognition, WeaponDetector, ZoneControlDetector
    ];
}
