/*
 * Adds a depth raster and frame info to decoded overlay image and alpha data; disposing releases
 * the base image and alpha first, then the depth raster if it is set.
 */
using TelreRex.Analytics.Core.Services;

namespace TelreRex.Analytics.Core;

public class OverlayDecodedData3D : OverlayDecodedData
{
    public RasterImage Depth { get; }
                               
    public OverlayFrameInfo FrameInfo;
                               
    public OverlayDecodedData3D(RasterImage image, RasterImage depth, UnmanagedArray alpha, OverlayFrameInfo frameInfo) : base(image, alpha)
    {
        Depth = depth;
        FrameInfo = frameInfo;
    }

    public override void Dispose()
    {
        base.Dispose();
        Depth?.Dispose();
    }
}
