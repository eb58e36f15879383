/*
 * Turns depth frames into a colour image. Each packet is parsed into a DepthFrameData, and its
 * zlib payload is inflated into a 16-bit single-channel Mat. That Mat is scaled to floats and then
 * mapped to a three-channel colour ramp by distance. The three Mats are kept between calls and
 * rebuilt only when the frame size changes. GetData copies the last colour Mat into an AVFrame as
 * Rgb24, and the optional callback receives that Mat after each successful decode. The list
 * overload of Decode always returns false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using JetBrains.Annotations;
using TelreRex.Codec;
using TelreRex.Codec.Utils;
using OpenCvSharp;

namespace ConfigGUI.Model.Video;

class StreamDepthDecoder3(CodecType codecType, [CanBeNull] Action<Mat> decodeCompleteCallBack) : IVideoDecoder
{
    public CodecType CodecType { get; } = codecType;

    /// <summary>
    /// May be null; the ?. call below then skips notification.
    /// </summary>
    [CanBeNull]
    private readonly Action<Mat> _decodeCompleteCallBack = decodeCompleteCallBack;

    private Mat? _depth;
    private Mat? _floatDepth;
    private Mat? _bgrDepth;

    public void Dispose()
    {
        _depth?.Dispose();
        _floatDepth?.Dispose();
        _bgrDepth?.Dispose();
    }

    public bool Decode(IReadOnlyList<byte[]> data)
    {
        return false;
    }

    public unsafe bool Decode(nint ptr, int count)
    {
        DepthFrameData? depthData = null;
        // A parse that yields null makes the decode fail before anything is allocated.
        depthData = DepthFrameData.Parse(new ReadOnlySpan<byte>(ptr.ToPointer(), count));

        if (depthData is null) return false;

        var decompress = Decompress(depthData.Data);

        InitMats(depthData);

        // A payload longer than the Mat buffer is rejected; for example, 640x480 CV_16UC1 holds
        // 640*480*2 = 614400 bytes. A shorter payload fills only the start of the buffer.
        long depthBufferLength = _depth!.Total() * _depth.ElemSize();
        if (decompress.Length > depthBufferLength) return false;

        Marshal.Copy(decompress, 0, _depth!.Data, decompress.Length);

        DepthFrameHelper.DepthConvertInFloatByRows(_depth, _floatDepth!);
        DepthFrameHelper.DistanceCodingToBGRPByRows(_floatDepth!, _bgrDepth!);

        // The callback gets the internal Mat, which the next Decode overwrites, so a callback that
        // keeps the image must copy it.
        _decodeCompleteCallBack?.Invoke(_bgrDepth!);
    
        return true;
    }

    public bool GetData(AVFrameHandle frame)
    {
        // Needs a successful Decode first; before one, _bgrDepth is null. The byte count is
        // width*height*3 for CV_8UC3.
        var bytesLength = _bgrDepth!.Total() * _bgrDepth.ElemSize();
        return AVFrameHelpers.FillAVFrame(frame, _bgrDepth.Data, (int)bytesLength,
            _bgrDepth.Width, _bgrDepth.Height, PixelFormat.Rgb24);
    }

    public static byte[] Decompress(byte[] compressed)
    {
        using var input = new MemoryStream(compressed);
        using var output = new MemoryStream();
        // ZLibStream expects zlib framing; data in another format makes CopyTo throw, and the
        // exception leaves Decode.
        using var gzip = new ZLibStream(input, CompressionMode.Decompress);
        gzip.CopyTo(output);
        return output.ToArray();
    }

    void InitMats(DepthFrameData depthData)
    {
        // Each Mat is checked on its own, but all three follow the same frame size.
        if (_depth is null || _depth.Height != depthData.Height || _depth.Width != depthData.Width)
        {
            _depth = new Mat(new Size(depthData.Width, depthData.Height), MatType.CV_16UC1);
        }

        if (_floatDepth is null || _floatDepth.Height != depthData.Height || _floatDepth.Width != depthData.Width)
        {
            _floatDepth = new Mat(new Size(depthData.Width, depthData.Height), MatType.CV_32FC1);
        }

        if (_bgrDepth is null || _bgrDepth.Height != depthData.Height || _bgrDepth.Width != depthData.Width)
        {
            _bgrDepth = new Mat(new Size(depthData.Width, depthData.Height), MatType.CV_8UC3);
        }
    }
    
    
    static class DepthFrameHelper
    {
        internal static unsafe void DepthConvertInFloatByRows(Mat depthImage, Mat floatDepth)
        {
            var size = depthImage.Size();
            int width = size.Width;
            int height = size.Height;

            // Each 16-bit value is multiplied by 0.001; for example, 1500 becomes 1.5.
            const float scale = 0.001f;

            for (int y = 0; y < height; y++)
            {
                ushort* rowSrc = (ushort*)depthImage.Ptr(y).ToPointer();
                float* rowDst = (float*)floatDepth.Ptr(y).ToPointer();

                for (int x = 0; x < width; x++)
                {
                    rowDst[x] = rowSrc[x] * scale;
                }
            }
        }

        unsafe internal static void DistanceCodingToBGRPByRows(Mat floatDepth, Mat bgrDepth)
        {
            var size = floatDepth.Size();
            int width = size.Width;
            int height = size.Height;

            for (int y = 0; y < height; y++)
            {
                Vec3b* rowDst = (Vec3b*)bgrDepth.Ptr(y).ToPointer();
                float* rowSrc = (float*)floatDepth.Ptr(y).ToPointer();

                for (int x = 0; x < width; x++)
                {
                    Vec3b color = default;
                    float distance = rowSrc[x];
                    // The distance is scaled by 100 and rounded: 1.5 becomes 150, and 1.234
                    // becomes 123.
                    distance = (float)Math.Round((double)distance * 100);

                    // Values of 0 or below stay all zero, and so does anything above 765.
                    if (distance > 0)
                    {
                        if (distance <= 0xFF)
                        {
                            // First band, up to 255: 150 gives channel 0 = 105 and channel 1 =
                            // 150.
                            color[0] = (byte)(0xFF - distance);
                            color[1] = (byte)distance;
                        }
                        else if (distance <= 2 * 0xFF)
                        {
                            // Second band, 256 to 510: 400 gives channel 1 = 110 and channel 2 =
                            // 145.
                            color[1] = (byte)(0xFF - (distance - 0xFF));
                            color[2] = (byte)(distance - 0xFF);
                        }
                        else if (distance <= 637)
                        {
                            // Third band, 511 to 637: 600 gives channel 2 = 165, falling to 128 at
                            // 637.
                            color[2] = (byte)(0xFF - (distance - 2 * 0xFF));
                        }
                        else if (distance <= 765)
                        {
                            // Last band, 638 to 765: 700 gives channel 0 = 63, with channel 2 held
                            // at 128 so it joins the end of the previous band.
                            color[0] = (byte)(distance - 637);
                            color[2] = 0x80;
                        }
                    }

                    rowDst[x] = color;
                }
            }
        }
    }
}
