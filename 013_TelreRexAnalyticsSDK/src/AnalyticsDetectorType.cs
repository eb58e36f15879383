/*
 * Enumerates the analytics detector kinds. Most members pair a Russian display Description with a
 * settings type named through SettingsLink, and some also name a draw-settings type through
 * DrawSettingsLink. Every member has an explicit value, so adding a member never shifts another.
 * Values 0 to 64 run consecutively, and Unknown is set apart at 255.
 */
using System.ComponentModel;
using Newtonsoft.Json;
using TelreRex.Analytics.SDK.JsonConverters;

namespace TelreRex.Analytics.SDK;

/// <summary>
/// This enum uses its own DetectorTypeConverter instead of the TolerantEnumConverter on many
/// neighbouring enums. Changing how detector types are read or written therefore means changing
/// that converter.
/// </summary>
[JsonConverter(typeof(DetectorTypeConverter))]
public enum AnalyticsDetectorType
{
    /// <summary>
    /// Motion is 0, so a default or uninitialized AnalyticsDetectorType reads as Motion and not as
    /// Unknown; code that needs "no detector" has to set Unknown explicitly.
    /// </summary>
    [Description("Детектор движения")]
    [SettingsLink(typeof(MotionDetectorSettings))]
    Motion = 0,

    [Description("Оставленные предметы")]
    [SettingsLink(typeof(ObjectLeftDetectorSettings))]
    ObjectLeft = 1,

    [Description("Пропавшие предметы")]
    [SettingsLink(typeof(ObjectRemovedDetectorSettings))]
    ObjectRemoved = 2,

    /// <summary>
    /// CrossLine carries two links, CrossLineDetectorSettings through SettingsLink and
    /// CrossLinesDrawSettings through DrawSettingsLink. Only some members have the second link.
    /// </summary>
    [Description("Детектор периметра и пересечение линии")]
    [SettingsLink(typeof(CrossLineDetectorSettings))]
    [DrawSettingsLink(typeof(CrossLinesDrawSettings))]
    CrossLine = 3,

    [Description("Пересечение периметра")]
    [SettingsLink(typeof(IntrusionDetectorSettings))]
    [DrawSettingsLink(typeof(IntrusionAreasSettings))]
    Intrusion = 4,

    [Description("Детектор лиц")]
    [SettingsLink(typeof(FaceDetectorSettings))]
    Face = 5,

    [Description("Тепловые карты")]
    [SettingsLink(typeof(HeatmapDetectorSettings))]
    Heatmap = 6,

    [Description("Детектор саботажа")]
    [SettingsLink(typeof(SabotageDetectorSettings))]
    Sabotage = 7,

    [Description("Подсчёт посетителей")]
    [SettingsLink(typeof(CounterDetectorSettings))]
    Counter = 8,

    /// <summary>
    /// Fire shares its exact Description with FireDetector (59). Smoke and Weapon likewise share
    /// theirs with SmokeDetector (63) and RcWeaponDetector (64), so a Description text alone cannot
    /// be mapped back to a single member.
    /// </summary>
    [Description("Детектор огня")]
    [SettingsLink(typeof(FireDetectorSettings))]
    Fire = 9,

    [Description("Детектор дыма")]
    [SettingsLink(typeof(SmokeDetectorSettings))]
    Smoke = 10,

    [Description("Контроль скорости и направления")]
    [SettingsLink(typeof(SpeedDetectorSettings))]
    [DrawSettingsLink(typeof(SpeedLinesSettings))]
    Speed = 11,

    [Description("Детектор громкого звука")]
    [SettingsLink(typeof(LoudSoundDetectorSettings))]
    LoudSound = 12,

    [Description("Распознавание лиц")]
    [SettingsLink(typeof(FaceRecognizerSettings))]
    FaceRecognition = 13,

    [Description("Детектор скрытого лица")]
    [SettingsLink(typeof(HiddenFaceDetectorSettings))]
    HiddenFace = 14,

    [Description("Распознавание автономеров")]
    [SettingsLink(typeof(LicensePlateRecognitionDetectorSettings))]
    LicensePlateRecognition = 15,
        
    [Description("Распознавание номеров ЖД-вагонов, базовый канал")]
    [SettingsLink(typeof(WagonRecognitionDetectorSettings))]
    WagonRecognition = 16,

    [Description("Детектор человека")]
    [SettingsLink(typeof(HumanDetectorSettings))]
    Human = 17,

    [Description("Детектор активности")]
    [SettingsLink(typeof(ActivityDetectorSettings))]
    [DrawSettingsLink(typeof(ActivityDetectorAreasSettings))]
    Activity = 18,

    [Description("Детектор объектов")] 
    [SettingsLink(typeof(ObjectDetectorSettings))]
    Object = 19,

    [Description("Детектор технологической планировки")]
    [SettingsLink(typeof(RoomControlDetectorSettings))]
    [DrawSettingsLink(typeof(RoomControlDetectorAreasSettings))]
    RoomControl = 20,

    [Description("Контроль активности оборудования")]
    [SettingsLink(typeof(DeviceControlDetectorSettings))]
    [DrawSettingsLink(typeof(DeviceControlDetectorAreasSettings))]
    DeviceControl = 21,

    [Description("Контроль наличия маски")]
    [SettingsLink(typeof(PersonalControlDetectorSettings))]
    PersonalControl = 22,

    [Description("Контроль опасной зоны")]
    [SettingsLink(typeof(ZoneControlDetectorSettings))]
    [DrawSettingsLink(typeof(ZoneControlDetectorAreasSettings))]
    ZoneControl = 23,

    [Description("Распознавание QR-кодов")]
    [SettingsLink(typeof(QRDetectorSettings))]
    QRCodes = 24,

    [Description("Распознавание курильщика")]
    [SettingsLink(typeof(SmokingControlDetectorSettings))]
    SmokingControl = 25,

    [Description("Распознавание класса объекта")]
    [SettingsLink(typeof(ObjectClassDetectorSettings))]
    ObjectClassDetector = 26,

    [Description("Детектор касок")]
    [SettingsLink(typeof(HardhatControlDetectorSettings))]
    HardhatControl = 27,

    [Description("Распознавание номеров ТС")]
    [SettingsLink(typeof(PlateDetectorSettings))]
    Plate = 28,

    [Description("Верификация QR кодов COVID")]
    [SettingsLink(typeof(QRVerifierSettings))]
    QRVerification = 29,

    [Description("Детектор оружия")]
    [SettingsLink(typeof(WeaponDetectorSettings))]
    Weapon = 30,

    [Description("Детектор спецодежды")]
    [SettingsLink(typeof(CoverallsControlDetectorSettings))]
    CoverallsControl = 31,

    [Description("Контроль объемов")]
    [SettingsLink(typeof(VolumeDetectorSettings3D))]
    Volume3d = 32,

    [Description("Детектор поз человека")] 
    [SettingsLink(typeof(PoseDetectorSettings))]
    PoseDetector = 33,

    [Description("Детектор жестов")] 
    [SettingsLink(typeof(GestureDetectorSettings))]
    GestureDetector = 34,
        
    [Description("Мультикамерный подсчет объектов")]
    [SettingsLink(typeof(ClassCounterDetectorSettings))]
    ObjectCounterDetector = 35,
        
    [Description("Детектор праздношатания")]
    [SettingsLink(typeof(LoiteringDetectorSettings))]
    [DrawSettingsLink(typeof(LoiteringDetectorAreasSettings))]
    LoiteringDetector = 36,
        
    [Description("Детектор применения СИЗ")]
    [SettingsLink(typeof(ProtectiveEquipmentDetectorSettings))]
    ProtectiveEquipmentDetector = 37,
        
    [Description("Детектор опасных предметов")]
    [SettingsLink(typeof(ItemsDetectorSettings))]
    ItemsDetector = 38,
    
    [Description("Детектор технологической планировки 3D")]
    [SettingsLink(typeof(RoomControlDetectorSettings3D))]
    [DrawSettingsLink(typeof(RoomControl3DDetectorAreasSettings))]
    RoomControl3D = 39,
        
    /// <summary>
    /// Many members from 40 on carry "3.0" in their description and link their own settings type,
    /// kept apart from the earlier member with the same role; for example, RcFire links
    /// RcFireDetectorSettings while Fire links FireDetectorSettings.
    /// </summary>
    [Description("Детектор огня 3.0")]
    [SettingsLink(typeof(RcFireDetectorSettings))]
    RcFire = 40,

    [Description("Детектор дыма 3.0")]
    [SettingsLink(typeof(RcSmokeDetectorSettings))]
    RcSmoke = 41,

    [Description("Детектор оружия 3.0")]
    [SettingsLink(typeof(RcWeaponDetectorSettings))]
    RcWeapon = 42,

    [Description("Детектор периметра и пересечение линии 3.0")]
    [SettingsLink(typeof(RcCrossLineDetectorSettings))]
    [DrawSettingsLink(typeof(RcCrossLinesDrawSettings))]
    RcCrossLine = 43,

    [Description("Пересечение периметра 3.0")]
    [SettingsLink(typeof(RcIntrusionDetectorSettings))]
    [DrawSettingsLink(typeof(RcIntrusionAreasSettings))]
    RcIntrusion = 44,

    [Description("Подсчёт посетителей 3.0")]
    [SettingsLink(typeof(RcCounterDetectorSettings))]
    RcCounter = 45,

    [Description("Контроль безопасности персонала")]
    [SettingsLink(typeof(SafetyDetectorSettings))]
    SafetyControl = 46,

    [Description("Детектор саботажа 3.0")]
    [SettingsLink(typeof(RcSabotageDetectorSettings))]
    RcSabotage = 47,

    [Description("Распознавание лиц 3.0")]
    [SettingsLink(typeof(RcFaceRecognizerSettings))]
    RcFaceRecognition = 48,

    [Description("Распознавание автомобильных номеров 3.0")]
    [SettingsLink(typeof(AutoPlateCoreDetectorSettings))]
    AutoPlateCore = 49,

    [Description("Распознавание номеров ЖД-вагонов 3.0")]
    [SettingsLink(typeof(WagonPlateCoreDetectorSettings))]
    WagonPlateCore = 50,

    [Description("Детектор праздношатания 3.0")]
    [SettingsLink(typeof(RcLoiteringDetectorSettings))]
    [DrawSettingsLink(typeof(RcLoiteringDetectorAreasSettings))]
    RcLoiteringDetector = 51,

    [Description("Классификатор объектов 3.0")]
    [SettingsLink(typeof(RcMotionDetectorSettings))]
    RcMotion = 52,

    [Description("Детектор подсчета объектов 3.0")]
    [SettingsLink(typeof(RcClassCounterDetectorSettings))]
    RcClassCounterDetector = 53,

    /// <summary>
    /// UploadDetector and UploadDetector3D differ only in their settings type,
    /// UploadDetectorSettings versus UploadDetectorSettings3D.
    /// </summary>
    [Description("Детектор Upload")]
    [SettingsLink(typeof(UploadDetectorSettings))]
    UploadDetector = 54,

    [Description("Детектор Upload 3D")]
    [SettingsLink(typeof(UploadDetectorSettings3D))]
    UploadDetector3D = 55,

    [Description("Детектор смещения 3.0")]
    [SettingsLink(typeof(RcShiftDetectorSettings))]
    RcShiftDetector = 56,

    /// <summary>
    /// VehiclesParking has a Description but no SettingsLink attribute, unlike every member before
    /// it.
    /// </summary>
    [Description("Парковка")]
    VehiclesParking = 57,

    // The detectors of an external smart camera, under the names that the analytics core reads
    // from a channel's external source settings.
    [Description("Подсчёт объектов")]
    ClassCounting = 58,

    /// <summary>
    /// FireDetector is a value separate from Fire (9) and RcFire (40), even though its description
    /// matches Fire's. None of the members from 58 to 64 carries a SettingsLink.
    /// </summary>
    [Description("Детектор огня")]
    FireDetector = 59,

    [Description("Вторжение в зону")]
    IntrusionZone = 60,

    [Description("Классификатор объектов")]
    ObjClassifierDetector = 61,

    [Description("Распознавание автомобильных номеров")]
    RcPlateDetector = 62,

    [Description("Детектор дыма")]
    SmokeDetector = 63,

    [Description("Детектор оружия")]
    RcWeaponDetector = 64,
        
    /// <summary>
    /// Unknown sits at 255, which leaves 65 to 254 unassigned, so new members numbered after 64 do
    /// not collide with it. Unlike the members from 57 to 64, it links a settings type,
    /// UnknownDetectorSettings.
    /// </summary>
    [Description("Неизвестный")]
    [SettingsLink(typeof(UnknownDetectorSettings))]
    Unknown = 255,
}
