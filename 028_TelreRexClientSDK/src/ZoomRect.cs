namespace TelreRex.Client.SDK;

/// <summary>
/// The visible part of a frame, as returned by GetZoomRect.
/// </summary>
public readonly record struct ZoomRect(double X, double Y, double Width, double Height);
