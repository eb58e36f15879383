using System;

namespace TelreRex.Analytics.Core;

public enum LightsAnalyseType
{
    Default,
    Remove,
    DoNotRemove,
}

/// <summary>
/// Flag values are distinct bits, so several sabotage kinds can be combined in one value.
/// </summary>
[Flags]
public enum SabotageKind
{
    None     = 0,
    Flash    = 0b0000_0001,
    Dark     = 0b0000_0010,
    Unfocus  = 0b0000_0100,
}

public enum Liveness
{
    Undefined,
    RealFace,
    FakeFace,
}

public enum MovingDirection
{
    Unknown,
    Up,
    Down,
    Left,
    Right,
    Toward,
    Backward,
    LeftTop,
    LeftBottom,
    RightTop,
    RightBottom,
    /// <summary>
    /// Any direction: a trigger with this direction matches every event.
    /// </summary>
    None = Unknown,
    // Into and out of the watched place, numbered after RightBottom.
    In = RightBottom + 1,
    Out,
}

/// <summary>
/// The values skip 3, so MultipleObjects is 4 rather than the next sequential number.
/// </summary>
public enum MotionType
{
    Default,
    SingleObjects,
    SeveralObjects,
    MultipleObjects = 4,
}

/// <summary>
/// FullFrame is set to 4, leaving room for bit-style combination with Motion and Tracked.
/// </summary>
public enum RegionAnalyseType
{
    Default,
    Motion,
    Tracked,
    FullFrame = 4,
}

public enum ShadowAnalyseType
{
    Default,
    Remove,
    DoNotRemove,
}

/// <summary>
/// Values after Low are powers of two, so Normal is 4, High 8 and Veryhigh 16.
/// </summary>
public enum SpeedType
{
    Default,
    Verylow,
    Low,
    Normal = 4,
    High = 8,
    Veryhigh = 16,

}

/// <summary>
/// Full and Stay take 4 and 8, so each nonzero member occupies its own bit.
/// </summary>
public enum TrespassType
{
    Default,
    Touch,
    Cross,
    Full = 4,
    Stay = 8,
}
