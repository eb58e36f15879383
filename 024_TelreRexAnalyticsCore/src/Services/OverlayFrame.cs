/*
 * Wraps a byte array of overlay frame data as passed.
 */
namespace TelreRex.Analytics.Core.Services;

public class OverlayFrame
{
    public byte[] Data;
    
    public OverlayFrame(byte[] data)
    {
        Data = data;
    }
}
