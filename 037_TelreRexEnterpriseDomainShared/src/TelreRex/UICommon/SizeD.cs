namespace TelreRex.UICommon;

/// <summary>
/// A width and height in doubles, without WPF's Size.
/// </summary>
public readonly record struct SizeD(double Width, double Height);
