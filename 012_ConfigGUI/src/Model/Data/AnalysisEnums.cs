/*
 * Enumerations for scene, camera and analysis settings. Each member carries a Russian Description
 * attribute as its display text. Several byte-backed enums give zero to the automatic or default
 * choice and single bits to the rest, while others simply count up from zero. FrameRateRelative
 * and SourceArchiveSpeed show a ratio or a multiplier in their descriptions.
 */
using System.ComponentModel;

namespace ConfigGUI.Model.Data;

/// <summary>
/// The values are the distinct bits 1, 2 and 4, and no member is zero, so default(ShapeFigure)
/// matches no named member.
/// </summary>
public enum ShapeFigure
{
    [Description("ТРЕУГОЛЬНИК")]
    Triangle = 0x01,
    [Description("КВАДРАТ")]
    Quadrangle = 0x02,
    [Description("КРУГ")]
    Circle = 0x04
}

public enum SceneType : byte
{
    [Description("ПОМЕЩЕНИЕ")]
    Indoor = 0x00,
    [Description("УЛИЦА")]
    Outdoor = 0x01
}

/// <summary>
/// Zero is the automatic choice. The other values are single bits from 1 to 0x10 (16): each step
/// doubles instead of adding one.
/// </summary>
public enum SceneSpeed : byte
{
    [Description("АВТОМАТИЧЕСКИ")]
    Default = 0x00,
    [Description("ОЧЕНЬ НИЗКАЯ")]
    Verylow = 0x01,
    [Description("НИЗКАЯ")]
    Low = 0x02,
    [Description("СРЕДНЯЯ")]
    Normal = 0x04,
    [Description("ВЫСОКАЯ")]
    High = 0x08,
    [Description("ОЧЕНЬ ВЫСОКАЯ")]
    Veryhigh = 0x10
}

public enum CameraFieldOfView : byte
{
    [Description("СТАНДАРТНЫЙ")]
    Normal = 0x00,
    [Description("ШИРОКОУГОЛЬНЫЙ")]
    WideAngle = 0x01,
    [Description("РЫБИЙ ГЛАЗ")]
    FishEye = 0x02
}

public enum CameraMoveMode : byte
{
    [Description("НЕТ")]
    Static = 0x00,
    [Description("ПОВОРОТ И ПРИБЛИЖЕНИЕ")]
    PTZ = 0x01,
    [Description("ТОЛЬКО ПРИБЛИЖЕНИЕ")]
    Zoom = 0x02
}

public enum CameraView : byte
{
    [Description("ПОД УГЛОМ")]
    Angle = 0x00,
    [Description("ГОРИЗОНТАЛЬНО")]
    Horizontal = 0x01,
    [Description("ВЕРТИКАЛЬНО")]
    Overhead = 0x02
}

public enum SceneMotion : byte
{
    [Description("АВТОМАТИЧЕСКИ")]
    Auto = 0x00,
    [Description("ОДИНОЧНЫЕ ОБЪЕКТЫ")]
    SingleObjects = 0x01,
    [Description("НЕСКОЛЬКО ОБЪЕКТОВ")]
    SeveralObjects = 0x02,
    [Description("МНОЖЕСТВО ОБЪЕКТОВ")]
    MultipleObjects = 0x04
}

public enum EqualizeHistogram
{
    [Description("АВТОМАТИЧЕСКИ")]
    Default,
    [Description("ВКЛЮЧЕНО")]
    On,
    [Description("ОТКЛЮЧЕНО")]
    Off
}

public enum AnalysisFrameRate : byte
{
    [Description("ОПТИМАЛЬНАЯ")]
    Auto,
    [Description("МАКСИМАЛЬНАЯ")]
    CameraRate,
    [Description("ФИКСИРОВАННАЯ")]
    UseFps
}

/// <summary>
/// The scale levels double from 1 to 0x10 (16), as in SceneSpeed. Original takes 0xFF, the largest
/// byte value, which sets it apart from the bit steps.
/// </summary>
public enum AnalysisFrameScale : byte
{
    [Description("ОПТИМАЛЬНОЕ")]
    Optimal = 0x00,
    [Description("ОЧЕНЬ НИЗКОЕ")]
    VeryLow = 0x01,
    [Description("НИЗКОЕ")]
    Low = 2,
    [Description("СРЕДНЕЕ")]
    Normal = 4,
    [Description("ВЫСОКОЕ")]
    High = 8,
    [Description("ОЧЕНЬ ВЫСОКОЕ")]
    VeryHigh = 0x10,
    [Description("РАЗМЕР ОРИГИНАЛА")]
    Original = 0xFF,
}

/// <summary>
/// The underlying values count from 0 and are not the divisors: Eighth is 5 and Sixteenth is 7. The
/// fraction therefore comes only from the Description text, not from the numeric value.
/// </summary>
public enum FrameRateRelative
{
    [Description("1/2")]
    Second,
    [Description("1/3")]
    Third,
    [Description("1/4")]
    Fourth,
    [Description("1/5")]
    Fifth,
    [Description("1/6")]
    Sixth,
    [Description("1/8")]
    Eighth,
    [Description("1/10")]
    Tenth,
    [Description("1/16")]
    Sixteenth,
}

/// <summary>
/// Each value equals its playback multiplier, so Speed6 is 6. No member is zero, so
/// default(SourceArchiveSpeed) matches none of them.
/// </summary>
public enum SourceArchiveSpeed : byte
{
    [Description("x1")]
    Speed1 = 1,
    [Description("x2")]
    Speed2 = 2,
    [Description("x4")]
    Speed4 = 4,
    [Description("x6")]
    Speed6 = 6,
    [Description("x8")]
    Speed8 = 8
}
