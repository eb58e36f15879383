namespace TelreRex.UICommon;

/// <summary>
/// A rectangle in doubles (location and size), without WPF's Rect.
/// </summary>
public readonly record struct RectD(double X, double Y, double Width, double Height);
