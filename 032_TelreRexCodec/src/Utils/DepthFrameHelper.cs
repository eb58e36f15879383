using OpenCvSharp;

namespace TelreRex.Codec.Utils;

/// <summary>
/// Turns 16-bit depth samples (millimetres) into metres, and metres into the colour coding the
/// depth pictures use: blue to green up to 2.55 m, green to red up to 5.1 m, then darker red and
/// purple up to 7.65 m; nothing and farther stay black.
/// </summary>
public static class DepthFrameHelper
{
    public static unsafe void DepthConvertInFloatByRows(Mat depthImage, Mat floatDepth)
    {
        var size = depthImage.Size();
        const float scale = 0.001f;

        for (var y = 0; y < size.Height; y++)
        {
            var rowSrc = (ushort*)depthImage.Ptr(y).ToPointer();
            var rowDst = (float*)floatDepth.Ptr(y).ToPointer();

            for (var x = 0; x < size.Width; x++)
                rowDst[x] = rowSrc[x] * scale;
        }
    }

    public static unsafe void DistanceCodingtoBGRPByRows(Mat floatDepth, Mat bgrDepth)
    {
        var size = floatDepth.Size();

        for (var y = 0; y < size.Height; y++)
        {
            var rowDst = (Vec3b*)bgrDepth.Ptr(y).ToPointer();
            var rowSrc = (float*)floatDepth.Ptr(y).ToPointer();

            for (var x = 0; x < size.Width; x++)
            {
                Vec3b color = default;
                var distance = (float)Math.Round((double)rowSrc[x] * 100);

                if (distance > 0)
                {
                    if (distance <= 0xFF)
                    {
                        color[0] = (byte)(0xFF - distance);
                        color[1] = (byte)distance;
                    }
                    else if (distance <= 2 * 0xFF)
                    {
                        color[1] = (byte)(0xFF - (distance - 0xFF));
                        color[2] = (byte)(distance - 0xFF);
                    }
                    else if (distance <= 637)
                    {
                        color[2] = (byte)(0xFF - (distance - 2 * 0xFF));
                    }
                    else if (distance <= 765)
                    {
                        color[0] = (byte)(distance - 637);
                        color[2] = 0x80;
                    }
                }

                rowDst[x] = color;
            }
        }
    }
}
