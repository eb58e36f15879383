namespace TelreRex.UICommon;

/// <summary>
/// A point in doubles, without WPF's Point.
/// </summary>
public readonly record struct PointD(double X, double Y);
