/*
 * Defines two byte-backed enumerations for the channel editor: the kinds of video source a channel
 * can read from, and the kinds of analytics module it can run. Nearly every member carries a
 * System.ComponentModel Description attribute with a Russian label. Code that reads those
 * attributes through reflection can therefore show a readable name for each value without keeping
 * a separate lookup table.
 */
#region

using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using ConfigGUI.View;
using ConfigGUI.ViewModel.EditChannelModules.Module;
using JetBrains.Annotations;
using OpenCvSharp;
using OpenCvSharp.Flann;
using RendaTra;
using Point = System.Windows.Point;
using Size = OpenCvSharp.Size;
using System.ComponentModel.DataAnnotations;
#endregion

namespace ConfigGUI.ViewModel.EditChannelModules;

#region

using Module;

#endregion

/// <summary>
/// Values are implicit, so each member's number is its position: Realtime is 0 and External is 7.
/// Inserting a member above another would shift the number behind every later member.
/// </summary>
public enum SourceSchemeType : byte
{
    [Description("Видеосервер Domination")] Realtime,

    [Description("Архив Domination")] Archive,

    [Description("Видеофайл")] File,

    [Description("Директория с кадрами")] Images,

    [Description("Директория с 3D кадрами")] Images3D,

    [Description("3D Камера")] Camera3d,

    [Description("RTSP")] Rtsp,

    [Description("Внешняя камера")] External,
}

/// <summary>
/// Every member has an explicit number, 0 through 59 with no gaps, so reordering members in source
/// leaves their values unchanged. A new member needs its own unused number, and the byte base type
/// caps values at 255.
/// </summary>
public enum AnaliticsModuleType : byte
{
    /// <summary>
    /// None, value 0, is the only member without a Description attribute, and it is also the
    /// default value of an uninitialised field of this type.
    /// </summary>
    None = 0,

    [Description("Общие настройки")] Common = 1,

    [Description("Детектор движения")] Motion = 2,

    [Description("Оставленные предметы")] ObjectLeft = 3,

    [Description("Пропавшие предметы")] ObjectRemoved = 4,

    [Description("Детектор периметра и пересечение линии")]
    CrossLine = 5,

    [Description("Вторжение в зону")] Intrusion = 6,

    [Description("Детектор лиц")] Face = 7,

    [Description("Детектор человека")] Human = 8,

    [Description("Тепловые карты")] Heatmap = 9,

    [Description("Детектор саботажа")] Sabotage = 10,

    [Description("Подсчёт посетителей")] Counter = 11,

    [Description("Детектор огня")] Fire = 12,

    [Description("Детектор дыма")] Smoke = 13,

    [Description("Контроль скорости и направления")]
    Speed = 14,

    [Description("Детектор громкого звука")]
    LoudSound = 15,

    [Description("Распознавание лиц")] FaceRecognition = 16,

    [Description("Детектор скрытого лица")]
    HiddenFace = 17,

    [Description("Детектор активности")] Activity = 18,

    [Description("Распознавание автономеров")]
    LicensePlateRecognition = 19,

    [Description("Распознавание номеров ТС")]
    Plate = 20,

    [Description("Распознавание автомобильных номеров 3.0")]
    AutoPlateCore = 21,

    [Description("Распознавание номеров ЖД-вагонов 3.0")]
    WagonPlateCore = 22,

    [Description("Распознавание номеров ЖД-вагонов, базовый канал")]
    WagonRecognition = 23,

    [Description("Детектор объектов")] Object = 24,

    [Description("Контроль технологической планировки")]
    RoomControl = 25,

    [Description("Контроль активности оборудования")]
    DeviceControl = 26,

    [Description("Контроль наличия маски")]
    PersonalControl = 27,

    [Description("Контроль опасной зоны")]
    ZoneControl = 28,

    [Description("QR-коды")] QRCodes = 29,

    [Description("Верификация QR кодов COVID")]
    QRVerification = 30,

    [Description("Детектор курения")] SmokingControl = 31,

    [Description("Классификатор объектов")]
    ObjectClassDetector = 32,

    [Description("Детектор касок")] HardhatControl = 33,

    [Description("Детектор оружия")] Weapon = 34,

    [Description("Детектор спецодежды")] CoverallsControl = 35,

    [Description("Контроль объемов")] Volume3d = 36,

    [Description("Детектор поз человека")] PoseDetector = 37,

    [Description("Детектор жестов")] GestureDetector = 38,

    [Description("Мультикамерный подсчет объектов")]
    ClassCounterDetector = 39,

    [Description("Детектор праздношатания")]
    LoiteringDetector = 40,

    [Description("Детектор применения СИЗ")]
    ProtectiveEquipmentDetector = 41,

    [Description("Детектор опасных предметов")]
    ItemsDetector = 42,

    [Description("Контроль технологической планировки 3D")]
    RoomControl3D = 43,

    /// <summary>
    /// Each Rc-prefixed member (44 to 49, 51 to 55 and 58) has a label ending in 3.0.
    /// </summary>
    [Description("Детектор огня 3.0")] RcFire = 44,

    [Description("Детектор дыма 3.0")] RcSmoke = 45,

    [Description("Детектор оружия 3.0")] RcWeapon = 46,

    [Description("Детектор периметра и пересечение линии 3.0")]
    RcCrossLine = 47,

    [Description("Вторжение в зону 3.0")] RcIntrusion = 48,

    [Description("Подсчёт посетителей 3.0")]
    RcCounter = 49,

    [Description("Контроль безопасности персонала")]
    SafetyControl = 50,

    [Description("Детектор саботажа 3.0")] RcSabotage = 51,

    [Description("Распознавание лиц 3.0")] RcFaceRecognition = 52,

    [Description("Детектор праздношатания 3.0")]
    RcLoiteringDetector = 53,

    [Description("Классификатор объектов 3.0")]
    RcMotion = 54,

    [Description("Детектор подсчета объектов 3.0")]
    RcClassCounterDetector = 55,

    [Description("Детектор Upload")] UploadDetector = 56,

    [Description("Детектор Upload3D")] UploadDetector3D = 57,

    [Description("Детектор смещения 3.0")] RcShiftDetector = 58,

    /// <summary>
    /// Unknow holds the highest value, 59, so a member added after it would take 60.
    /// </summary>
    [Description("Неизвестный детектор")] Unknow = 59
}
