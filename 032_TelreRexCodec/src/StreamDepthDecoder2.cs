/*
 * Depth decoder for the IVideoDecoder interface, with the same pipeline as StreamDepthDecoder. It
 * parses the payload, zlib-decompresses it into a 16-bit Mat, converts that to float and codes it
 * into an 8-bit BGR Mat. Input arrives as a native pointer and length, and the result is written
 * into an AVFrameHandle by GetData. The Mats persist and are reallocated only on a size change.
 * GetData therefore needs an earlier Decode that parsed a frame.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Ionic.Zlib;
using TelreRex.Codec.Utils;
using OpenCvSharp;
using Mat = OpenCvSharp.Mat;

namespace TelreRex.Codec
{
    /// <summary>
    /// Depth stream decoder
    /// Decompresses 16-bit depth frames and converts them to a BGR image
    /// </summary>
    public class StreamDepthDecoder2 : IVideoDecoder
    {
        public CodecType CodecType { get; }

        private Mat _depth;//16UC1
        private Mat _floatDepth;//32FC1
        private Mat _bgrDepth;// 8UC3

        private int _internalCodecId;

        public StreamDepthDecoder2(CodecType codecType)
        {
            CodecType = codecType;
        }

        public void Dispose()
        {
            _depth?.Dispose();
            _floatDepth?.Dispose();
            _bgrDepth?.Dispose();
        }

        public bool Decode(IReadOnlyList<byte[]> data)
        {
            // The list-of-buffers form is not handled and always returns false.
            return false;
        }

        public unsafe bool Decode(IntPtr ptr, int count)
        {
            DepthFrameData depthData = null;
            var pt = ptr.ToPointer();
            // The native memory is wrapped in a span without copying, so the pointer must stay
            // valid for count bytes during the parse.
            depthData = DepthFrameData.Parse(new ReadOnlySpan<byte>(pt, count));
            if (depthData == null) return false;
            _internalCodecId = depthData.CodecID;
            // Decompression exceptions propagate. Only a null parse or an oversized buffer returns
            // false.
            byte[] depthBuffer = Decompress(depthData.Data);
            InitMats(depthData);
            // For example, a 320x240 frame holds 76800 * 2 = 153600 bytes, and more decompressed
            // data fails the call.
            if (depthBuffer.Length > _depth.Total() * _depth.ElemSize()) return false;
            System.Runtime.InteropServices.Marshal.Copy(depthBuffer, 0, _depth.Data, depthBuffer.Length);
            // The float conversion must run before colour coding, which reads _floatDepth.
            DepthFrameHelper.DepthConvertInFloatByRows(_depth, _floatDepth);
            DepthFrameHelper.DistanceCodingtoBGRPByRows(_floatDepth, _bgrDepth);
            return true;
        }

        public bool GetData(AVFrameHandle frame)
        {
            // The BGR Mat's full size is Total * ElemSize at 3 bytes per pixel, so 320x240 gives
            // 230400 bytes. _bgrDepth exists only after Decode has parsed a frame.
            var dataSize = _bgrDepth.Total() * _bgrDepth.ElemSize();
            return AVFrameHelpers.FillAVFrame(frame, _bgrDepth.Data, (int)dataSize, _bgrDepth.Width, _bgrDepth.Height, PixelFormat.BGR24);
        }

        public static byte[] Decompress(byte[] compressed)
        {
            // Inflates the whole zlib-wrapped stream into one new array.
            using (MemoryStream input = new MemoryStream(compressed))
            {
                using (MemoryStream result = new MemoryStream())
                {
                    using (ZlibStream deflateStream = new ZlibStream(input, CompressionMode.Decompress))
                    {
                        deflateStream.CopyTo(result);
                    }
                    return result.ToArray();
                }
            }
        }

        private void InitMats(DepthFrameData depthData)
        {
            // Each Mat is reused when its size matches the new frame and replaced otherwise.
            if (_depth == null || _depth.Height != depthData.Height || _depth.Width != depthData.Width)
            {
                _depth = new Mat(new OpenCvSharp.Size(depthData.Width, depthData.Height), MatType.CV_16UC1);
            }


            if (_floatDepth == null || _floatDepth.Height != depthData.Height || _floatDepth.Width != depthData.Width)
            {
                _floatDepth = new Mat(new OpenCvSharp.Size(depthData.Width, depthData.Height), MatType.CV_32FC1);
            }

            if (_bgrDepth == null || _bgrDepth.Height != depthData.Height || _bgrDepth.Width != depthData.Width)
            {
                _bgrDepth = new Mat(new OpenCvSharp.Size(depthData.Width, depthData.Height), MatType.CV_8UC3);
            }
        }
    }
}
