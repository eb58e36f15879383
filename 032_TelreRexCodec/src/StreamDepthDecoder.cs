/*
 * Decodes depth frames from a custom payload. The bytes are parsed into a DepthFrameData, and its
 * data is zlib-decompressed into a 16-bit single-channel Mat. That Mat is converted to 32-bit
 * float and then coded into an 8-bit three-channel BGR image. The three Mats persist between calls
 * and are reallocated only when the frame size changes. GetCurrentFrame exposes the BGR Mat's own
 * memory, which the next Decode rewrites.
 */
using System;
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
    public class StreamDepthDecoder : IStreamDecoder
    {
        /// <summary>
        /// These are working buffers sized to the last parsed frame, and the BGR one is what
        /// callers read.
        /// </summary>
        private Mat _depth;//16UC1
        private Mat _floatDepth;//32FC1
        private Mat _bgrDepth;// 8UC3

        private int _internalCodecId;

        public CodecType CodecType { get; }

        public StreamDepthDecoder(CodecType codecType)
        {
            CodecType = codecType;
        }

        public bool Decode(Byte[] buffer, int offset, int count)
        {
            // A null parse result makes InternalDecode return false.
            DepthFrameData depthData = DepthFrameData.Parse(new ReadOnlySpan<byte>(buffer, offset, count));
            return InternalDecode(depthData);
        }

        public bool Decode(ReadOnlySpan<Byte> buffer)
        {
            DepthFrameData depthData = DepthFrameData.Parse(buffer);
            return InternalDecode(depthData);
        }

        private bool InternalDecode(DepthFrameData depthData)
        {
            if (depthData == null) return false;
            _internalCodecId = depthData.CodecID;
            // Decompression runs before the size check, and exceptions from it propagate to the
            // caller.
            byte[] depthBuffer = Decompress(depthData.Data);
            // The Mats are created or resized before the check so they match this frame's
            // dimensions.
            InitMats(depthData);
            // This rejects data larger than the 16-bit Mat: 640x480 allows 307200 * 2 = 614400
            // bytes. Shorter data is accepted and fills only the leading bytes.
            if (depthBuffer.Length > _depth.Total() * _depth.ElemSize()) return false;
            System.Runtime.InteropServices.Marshal.Copy(depthBuffer, 0, _depth.Data, depthBuffer.Length);
            // The order matters, because the float pass reads _depth and the colour pass reads
            // _floatDepth.
            DepthFrameHelper.DepthConvertInFloatByRows(_depth, _floatDepth);
            DepthFrameHelper.DistanceCodingtoBGRPByRows(_floatDepth, _bgrDepth);
            return true;
        }

        public bool PushExtraData(byte[] buffer, int offset, int count)
        {
            // Depth streams take no extra data, so this always reports false.
            return false;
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

        /// <summary>
        /// Each Mat is checked on its own. A changed size replaces it, and an unchanged size reuses
        /// it with its old contents.
        /// </summary>
        private void InitMats(DepthFrameData depthData)
        {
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

        public DecodedFrame GetCurrentFrame()
        {
            // This is null until a frame has been parsed. After that it returns a BGR24
            // single-plane frame pointing at _bgrDepth's memory, with Step() as the row stride.
            if (_bgrDepth == null) return null;
            return new DecodedFrame()
            {
                Data0 = _bgrDepth.Data,
                Data1 = IntPtr.Zero,
                Data2 = IntPtr.Zero,
                Width = _bgrDepth.Width,
                Height = _bgrDepth.Height,
                PixelFormat = PixelFormat.BGR24,
                Stride0 = (int)_bgrDepth.Step(),
                Stride1 = 0,
                Stride2 = 0
            };
        }

        public ImageSize GetSize()
        {
            // The result is 0 by 0 before any frame has been parsed.
            if (_bgrDepth != null) return new ImageSize(_bgrDepth.Width, _bgrDepth.Height);
            return default;
        }

        public void Dispose()
        {
            // The null-conditional calls let Dispose run before any frame was parsed.
            _depth?.Dispose();
            _floatDepth?.Dispose();
            _bgrDepth?.Dispose();
        }
    }
}
