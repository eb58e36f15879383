namespace TelreRex.Analytics.Core.Services;

/// <summary>
/// Holds height, area and volume as read-only floats; the constructor takes them in that order.
/// </summary>
public class OverlayFrameInfo
{
    public float Area { get; }
    
    public float Height { get; }
    
    public float Volume { get; }

    public OverlayFrameInfo(float height, float area, float volume)
    {
        Height = height;
        Area = area;
        Volume = volume;
    }
}
