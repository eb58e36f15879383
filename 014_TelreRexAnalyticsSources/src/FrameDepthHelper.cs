/*
 * Converts depth images row by row through raw pointers: 16-bit depth to float, and float depth to
 * a banded BGR colour map. Both methods read and write the first width elements of each row. The
 * destination must therefore have the source's size and the matching element type, 32-bit float or
 * 3-byte BGR.
 */
using System.Runtime.CompilerServices;
using OpenCvSharp;

#pragma warning disable IDE0130 // Пространство имен не соответствует структуре папок
namespace TelreRex.Analytics.Sources;

internal static class FrameDepthHelper
{
    internal static unsafe void DepthConvertInFloatByRows(Mat depthImage, Mat floatDepth)
    {
        var size = depthImage.Size();
        var width = size.Width;
        var rows = size.Height;
        // Each 16-bit value is multiplied by 0.001, so 1500 becomes 1.5.
        var scale = 0.001f;

        for (var y = 0; y < rows; y++)
        {
            var srcRow = (ushort*)depthImage.Ptr(y).ToPointer();
            var dstRow = (float*)floatDepth.Ptr(y).ToPointer();

            for (var x = 0; x < width; x++) dstRow[x] = srcRow[x] * scale;
        }
    }


    internal static unsafe void DistanceCodingtoBGRPByRows(Mat floatdepth, Mat bgrdepth)
    {
        var size = floatdepth.Size();
        var width = size.Width;
        var rows = size.Height;

        for (var y = 0; y < rows; y++)
        {
            var dstRow = (Vec3b*)bgrdepth.Ptr(y).ToPointer();
            var srcRow = (float*)floatdepth.Ptr(y).ToPointer();

            for (var x = 0; x < width; x++)
            {
                // Zero, negative values and values above 765 stay black.
                var output = new Vec3b();
                var value = srcRow[x];
                value *= 100f; // 1m = 100 (min = 1, max = 6.5535)

                if (value > 0) //! = 0, cf. setto 0 come valore iniziale
                {
                    // Bands: up to 255 fades blue into green (1.5 m gives 150, so B 105 and G
                    // 150), and up to 510 fades green into red (4 m gives G 110, R 145). Up to 637
                    // red fades out, and up to 765 blue rises with red held at 128. The byte casts
                    // drop fractions.
                    if (value <= 255)
                    {
                        output[0] = (byte)(255 - value);
                        output[1] = (byte)value;
                    }
                    else if (value <= 510)
                    {
                        output[1] = (byte)(255 - (value - 255));
                        output[2] = (byte)(value - 255);
                    }
                    else if (value <= 637)
                    {
                        output[2] = (byte)(255 - (value - 510));
                    }
                    else if (value <= 765)
                    {
                        output[0] = (byte)(value - 637);
                        output[2] = 128;
                    }
                }

                dstRow[x] = output;
            }
        }
    }
}
