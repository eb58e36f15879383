namespace TelreRex.Analytics.Core.Services;

/// <summary>
/// Extends the overlay frame with either a second byte array or a measurement info object; each
/// constructor leaves the other form null.
/// </summary>
public class OverlayFrame3D : OverlayFrame
{
    public byte[] Data3D;
    public OverlayFrameInfo OverlayFrameInfo;
    
    public OverlayFrame3D(byte[] data, byte[] data3D) : base(data)
    {
        Data3D = data3D;
        OverlayFrameInfo = null;
    }

    public OverlayFrame3D(OverlayFrameInfo overlayFrameInfo) : base(null)
    {
        Data3D = null;
        OverlayFrameInfo = overlayFrameInfo;
    } 
}
