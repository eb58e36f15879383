/*
 * Extension methods that turn a decoder's current frame into a DecodedFrame allocated by the
 * caller. For native decoders the frame header is read and the createFrame delegate allocates the
 * destination from its width, height and format. A thread-local FormatConverter then fills it, or
 * for AVFrameHandle a libyuv-based YUV-to-BGRA path is tried first. The depth decoder's BGR buffer
 * is copied plane by plane instead. These methods read the frame left by the last decode, so they
 * follow a Decode that returned true.
 */
using System;
using System.Linq;
using System.Threading;
using TelreRex.Codec.Interop;

namespace TelreRex.Codec
{
    public static class StreamDecoderEx
    {
        /// <summary>
        /// There is one converter per thread, because each FormatConverter reuses a single
        /// parameter block between calls.
        /// </summary>
        private static readonly ThreadLocal<FormatConverter> Converter = new ThreadLocal<FormatConverter>(() => new FormatConverter());

        /// <summary>
        /// These are the pixel formats the StreamDecoder grab accepts; any other format throws
        /// before the destination is allocated.
        /// </summary>
        private static PixelFormat[] AvailableFormats = new[]
        {
            PixelFormat.YUV420P,
            PixelFormat.YUVJ420P,
            PixelFormat.RGB24,
            PixelFormat.BGR24,
            PixelFormat.NV12,
            PixelFormat.NV21
        };

        public static DecodedFrame GrabSource(this StreamDecoder decoder, CreateFrameDelegate<DecodedFrame> createFrame, GrabOptions options = GrabOptions.None)
        {
            var currentFrame = decoder.Context.GetCurrentFrame();

            // For example, a frame in YUVJ444P throws NotSupportedException here, before
            // createFrame is called.
            if (AvailableFormats.Any(x => x.Equals(currentFrame.format)) == false)
                throw new NotSupportedException($"Not supported PixelFormat: '{currentFrame.format}' from DecoderContext");

            // The destination takes the source size and format, and the converter fills its
            // planes.
            var frame = createFrame(currentFrame.width, currentFrame.height, currentFrame.format);
            bool success = Converter.Value.ConvertFormats(ref currentFrame, frame, options);

            // A failed native conversion yields null, not an exception.
            return success ? frame : null;
        }

        public static unsafe DecodedFrame GrabSource(this StreamDepthDecoder decoder, CreateFrameDelegate<DecodedFrame> createFrame)
        {
            var currentFrame = decoder.GetCurrentFrame();
            var frame = createFrame(currentFrame.Width, currentFrame.Height, currentFrame.PixelFormat);
            // The strides are copied first so each destination row lines up with its source row.
            frame.Stride0 = currentFrame.Stride0;
            frame.Stride1 = currentFrame.Stride1;
            frame.Stride2 = currentFrame.Stride2;
            // Height * Stride bytes are copied per plane. For 480 rows of BGR24 with stride 1920
            // that is 921600 bytes.
            Buffer.MemoryCopy(currentFrame.Data0.ToPointer(), frame.Data0.ToPointer(), currentFrame.Height * currentFrame.Stride0, currentFrame.Height * currentFrame.Stride0);
            // Planes 1 and 2 are copied only when present. The depth decoder's frames leave them
            // as Zero.
            if (currentFrame.Data1 != IntPtr.Zero)
                Buffer.MemoryCopy(currentFrame.Data1.ToPointer(), frame.Data1.ToPointer(), currentFrame.Height * currentFrame.Stride1, currentFrame.Height * currentFrame.Stride1);
            if (currentFrame.Data2 != IntPtr.Zero)
                Buffer.MemoryCopy(currentFrame.Data2.ToPointer(), frame.Data2.ToPointer(), currentFrame.Height * currentFrame.Stride2, currentFrame.Height * currentFrame.Stride2);
            return frame;
        }

        /// <summary>
        /// Unlike the StreamDecoder overload, no pixel-format check is made before converting.
        /// </summary>
        public static DecodedFrame GrabSource(this VideoFilePlayer player, CreateFrameDelegate<DecodedFrame> createFrame, GrabOptions options = GrabOptions.None)
        {
            var currentFrame = player.VideoDecoder.GetCurrentFrame();
            var frame = createFrame.Invoke(currentFrame.width, currentFrame.height, currentFrame.format);
            bool success = Converter.Value.ConvertFormats(ref currentFrame, frame, options);

            return success ? frame : null;
        }

        /// <summary>
        /// The probe has three states: null until the first libyuv attempt, true after a success,
        /// and false after DllNotFoundException. It is shared by all threads.
        /// </summary>
        private static bool? HasLibYuv = null;

        private static readonly YuvConversion Yuv420 = new Yuv420Conversion();
        private static readonly YuvConversion YuvJ444 = new Yuvj444Conversion();
        private static readonly YuvConversion YuvJ422 = new Yuvj422Conversion();

        public static bool GrabSource(this AVFrameHandle avFrame, CreateFrameDelegate<DecodedFrame> createFrame, GrabOptions options, out DecodedFrame frame)
        {
            var currentFrame = avFrame.GetFrame();

            frame = createFrame(currentFrame.width, currentFrame.height, currentFrame.format);// do not check requirements here
            // While the probe is unset, libyuv is tried. A false result leaves it unset, so this
            // call falls through to FormatConverter and the next call probes again.
            if (HasLibYuv.HasValue == false)
                try
                {
                    bool success = LibYuvConvert(currentFrame, frame, options);
                    if (success)
                    {
                        HasLibYuv = true;
                        return true;
                    }
                }
                catch (DllNotFoundException)
                {
                    // A missing native library turns the libyuv path off for the rest of the
                    // process.
                    HasLibYuv = false;
                }

            // Once libyuv is confirmed it is tried first. A false result, such as for a format it
            // does not handle, falls back to FormatConverter.
            if (HasLibYuv == true && LibYuvConvert(currentFrame, frame, options)) return true;

            return Converter.Value.ConvertFormats(ref currentFrame, frame, options);
        }

        /// <summary>
        /// Picks a YUV-to-BGRA converter by source format. The four 4:2:0 layouts share one
        /// converter, and YUVJ444P and YUVJ422P each have their own. Any other format returns
        /// false.
        /// </summary>
        private static bool LibYuvConvert(NativeMethods.AVFrame currentFrame, DecodedFrame frame, GrabOptions options)
        {
            switch (currentFrame.format)
            {
                case PixelFormat.YUV420P:
                case PixelFormat.YUVJ420P:
                case PixelFormat.NV12:
                case PixelFormat.NV21:
                    return Yuv420.ConvertToBgra(currentFrame, frame, options);
                case PixelFormat.YUVJ444P:
                    return YuvJ444.ConvertToBgra(currentFrame, frame, options);
                case PixelFormat.YUVJ422P:
                    return YuvJ422.ConvertToBgra(currentFrame, frame, options);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Wraps the native planes without copying, so the returned frame points into memory owned
        /// by the native decoder.
        /// </summary>
        public static DecodedFrame GetDecodedFrame(this StreamDecoder decoder, CreateFrameStrideDelegate<DecodedFrame> createFrame)
        {
            var currentFrame = decoder.Context.GetCurrentFrame();
            var srcFrame = createFrame(currentFrame.width, currentFrame.height, currentFrame.linesize);
            srcFrame.Data0 = currentFrame.data[0];
            srcFrame.Data1 = currentFrame.data[1];
            srcFrame.Data2 = currentFrame.data[2];
            srcFrame.Stride0 = currentFrame.linesize[0];
            srcFrame.Stride1 = currentFrame.linesize[1];
            srcFrame.Stride2 = currentFrame.linesize[2];
            srcFrame.Width = currentFrame.width;
            srcFrame.Height = currentFrame.height;
            srcFrame.PixelFormat = currentFrame.format;
            return srcFrame;
        }

        /// <summary>
        /// Adapts a factory that takes only width and height by discarding the pixel format.
        /// </summary>
        public static DecodedFrame GrabSource(this StreamDecoder decoder, Func<int, int, DecodedFrame> createFrame, GrabOptions options)
            => decoder.GrabSource((width, height, _) => createFrame(width, height), options);

        public static DecodedFrame GrabSource(this StreamDepthDecoder decoder, Func<int, int, DecodedFrame> createFrame)
            => decoder.GrabSource((width, height, _) => createFrame(width, height));

        /// <summary>
        /// Pushes one packet and takes one frame; false when either step fails.
        /// </summary>
        public static bool Decode(this StreamDecoder decoder, IntPtr data, int count)
            => decoder.Context.Push(data, count) && decoder.Context.Pop();

        public static PixelFormat GetCurrentFormat(this AVFrameHandle avFrame) => avFrame.GetFrame().format;

        public static (int Width, int Height) GetCurrentFrameSize(this AVFrameHandle avFrame)
        {
            // The width and height of the frame held by the handle are returned as a tuple.
            var currentFrame = avFrame.GetFrame();
            return (currentFrame.width, currentFrame.height);
        }
    }
}
