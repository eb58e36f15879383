/*
 * Owns one native decoder instance as a safe handle and exposes the calls that feed it packets and
 * take decoded frames. Construction only creates the native decoder, and Initialize must then open
 * it for the codec. H.264/H.265 use a decoder chosen by hardware type, MJPEG, MPEG-4, VP8 and VP9
 * use the video opener, and every other codec uses the audio opener. Most wrappers treat a zero
 * native return as success, while ProperDecode and the packet calls look at the raw codes.
 * Disposal deletes the native decoder through ReleaseHandle.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using TelreRex.Codec.Interop;

namespace TelreRex.Codec
{
    /// <summary>
    /// The base(true) call makes the handle own the native decoder, so the runtime calls
    /// ReleaseHandle once when it is disposed or finalized. A zero or -1 pointer from CreateDecoder
    /// counts as invalid and is not released.
    /// </summary>
    internal sealed class DecoderContextHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        /// <summary>
        /// This is a Pop result on which ProperDecode stops draining without failing, like
        /// EndOfFile.
        /// </summary>
        public const int EAgain = -11;

        public const int EndOfFile = unchecked((int)0xDFB9B0BB/*-541478725*/);
        public const int InvalidData = unchecked((int)0xBEBBB1B7);

        public DecoderContextHandle(CodecType codecType, HWAccelType hWAccelType) :
            base(true)
        {
            CodecType = codecType;
            HwAccelType = hWAccelType;
            SetHandle(NativeMethods.CreateDecoder());
        }
        /// <summary>
        /// The codec comes from the native id lookup. If that lookup yields CodecType.None,
        /// Initialize later returns without opening anything.
        /// </summary>
        public DecoderContextHandle(int avCodecId, HWAccelType hWAccelType) :
            base(true)
        {
            CodecType = NativeMethods.FindDecoderType(avCodecId);
            HwAccelType = hWAccelType;
            SetHandle(NativeMethods.CreateDecoder());
        }

        public CodecType CodecType { get; }

        public HWAccelType HwAccelType { get; }

        public void Initialize(IntPtr parameters, AudioCodecParameters audioParameters = new AudioCodecParameters())
        {
            // With no codec the context stays created but unopened, and no error is raised.
            if (CodecType == CodecType.None) return;
            DecoderError decoderError;
            if (CodecType == CodecType.H264 || CodecType == CodecType.H265)
            {
                // This is the decoder named for the hardware type, or the generic one when no
                // hardware name matches.
                IntPtr decoder = FindDecoder(CodecType);
                // The H.264/H.265 open is serialized across all instances through the static
                // _lock. The other branches open without it.
                lock (_lock)
                {
                    decoderError = NativeMethods.OpenDecoderContext(handle, decoder, parameters, HwAccelType);
                }
            }
            else if (CodecType == CodecType.MJPEG || CodecType == CodecType.MPEG4 || CodecType == CodecType.VP8 || CodecType == CodecType.VP9)
            {
                // Any managed exception from the video open is turned into CodecOpen, so
                // ThrowIfError reports it like a native failure.
                try
                {
                    decoderError = NativeMethods.OpenVideoDecoder(handle, CodecType, parameters);
                }
                catch (Exception)
                {
                    decoderError = DecoderError.CodecOpen;
                }
            }
            else
            {
                // Starting at Zero keeps the finally block valid if AllocHGlobal throws, because
                // FreeHGlobal ignores Zero.
                IntPtr infoPtr = IntPtr.Zero;
                try
                {
                    infoPtr = Marshal.AllocHGlobal(Marshal.SizeOf(audioParameters));
                    // This copies the managed audio parameter struct into unmanaged memory for the
                    // native open. The false argument fits a freshly allocated block that holds
                    // nothing to free.
                    Marshal.StructureToPtr(audioParameters, infoPtr, false);
                    decoderError = NativeMethods.OpenAudioDecoder(handle, infoPtr, parameters);
                }
                catch (Exception)
                {
                    decoderError = DecoderError.CodecOpen;
                }
                finally
                {
                    // The block is released on every path, success or exception, once the open
                    // call has returned.
                    Marshal.FreeHGlobal(infoPtr);
                }
            }
            // Any non-success error code becomes an exception here, since Initialize returns
            // nothing.
            ErrorCodesHelper.ThrowIfError(decoderError);
        }

        /// <summary>
        /// For example, QSV with H265 selects the decoder named hevc_qsv. QSV with any other codec,
        /// or HWAccelType.None, falls through to the plain lookup by codec type.
        /// </summary>
        private IntPtr FindDecoder(CodecType codecType)
        {
            switch (HwAccelType)
            {
                case HWAccelType.QSV:
                    if (codecType == CodecType.H264)
                        return NativeMethods.FindDecoderByName("h264_qsv");
                    else if (codecType == CodecType.H265)
                        return NativeMethods.FindDecoderByName("hevc_qsv");
                    break;
                case HWAccelType.CUVID:
                    if (codecType == CodecType.H264)
                        return NativeMethods.FindDecoderByName("h264_cuvid");
                    else if (codecType == CodecType.H265)
                        return NativeMethods.FindDecoderByName("hevc_cuvid");
                    break;
                case HWAccelType.RKMPP:
                    if (codecType == CodecType.H264)
                        return NativeMethods.FindDecoderByName("h264_rkmpp");
                    else if (codecType == CodecType.H265)
                        return NativeMethods.FindDecoderByName("hevc_rkmpp");
                    break;
            }
            return NativeMethods.FindDecoder(codecType);
        }

        public bool Pop()
        {
            // Zero means success. Every other code, EAgain and EndOfFile included, becomes false,
            // and the caller cannot tell them apart.
            if (NativeMethods.Pop(handle) == 0) return true;
            return false;
        }

        public byte[] AACConvert()
        {
            try
            {
                IntPtr frame = new IntPtr();
                int frame_buffer_size = 0;
                // The native call fills frame and frame_buffer_size. A result of zero or less
                // yields an empty array rather than an error.
                if(NativeMethods.AACConvert(handle,ref frame,ref frame_buffer_size) <= 0)
                {
                    return Array.Empty<byte>();
                }
                // The converted bytes are copied into a managed array of exactly the reported
                // size.
                byte[] buffer = new byte[frame_buffer_size];
                Marshal.Copy(frame, buffer, 0, buffer.Length);
                return buffer;
            }
            catch (Exception)
            {
                // Any exception also yields an empty array, so callers see failure and no output
                // the same way.
                return Array.Empty<byte>();
            }
        }

        public bool Push(IntPtr data, int dataLength)
        {
            if (NativeMethods.Push(handle, data, dataLength) == 0) return true;
            return false;
        }

        public bool PushExtraData(IntPtr data, int dataLength)
        {
            var result = NativeMethods.PushExtraData(handle, data, dataLength);
            return result == 0;
        }

        /// <summary>
        /// Decode all delayed data
        /// </summary>
        /// <param name="data"></param>
        /// <param name="dataLength"></param>
        /// <returns></returns>
        public bool ProperDecode(IntPtr data, int dataLength)
        {
            // A negative push result fails the call, and zero or positive results go on to
            // draining.
            int result = NativeMethods.Push(handle, data, dataLength);
            if (result < 0) return false;

            // Frames are popped until the decoder returns EAgain or EndOfFile. Any other negative
            // code fails the call.
            while (true)
            {
                result = NativeMethods.Pop(handle);
                if (result == EAgain || result == EndOfFile) break;
                if (result < 0) return false;
            }

            return true;
        }

        /// <summary>
        /// The raw native code is returned so the caller can tell EAgain and EndOfFile from real
        /// errors.
        /// </summary>
        public int PushPacket(IntPtr packet)
        {
            return NativeMethods.PushPacket(handle, packet);
        }

        public int PopPacket()
        {
            return NativeMethods.Pop(handle);
        }

        public bool Decode(IntPtr data, int dataLength)
        {
            var result = NativeMethods.DecodeBytes(handle, data, dataLength);
            if (result == 0) return true;
            return false;
        }



        /// <summary>
        /// The lock is static, so it serializes H.264/H.265 opens across every DecoderContextHandle
        /// instance.
        /// </summary>
        private static object _lock = new object();

        public NativeMethods.AVFrame GetCurrentFrame()
        {
            // The native frame header is copied into a managed struct. Its data fields hold the
            // native plane pointers and strides, not copies of the pixels.
            return Marshal.PtrToStructure<NativeMethods.AVFrame>(NativeMethods.GetCurrentFrame(handle));
        }

        public ImageSize GetDimensions()
        {
            var decoded = Marshal.PtrToStructure<NativeMethods.AVFrame>(NativeMethods.GetCurrentFrame(handle));
            return new ImageSize(decoded.width, decoded.height);
        }

        [Conditional("DEBUG")]
        static void ToTag(string assertText, int code)
        {
            byte[] data = BitConverter.GetBytes(code);
            string text = System.Text.Encoding.ASCII.GetString(data);
        }

        public bool Decode(ref AVPacket packet)
        {
            var decoded = NativeMethods.DecodePacket(handle, ref packet);
            if (decoded == 0) return true;
            return false;
        }

        public bool Decode(IntPtr packet)
        {
            var decoded = NativeMethods.DecodePacket(handle, packet);
            if (decoded == 0) return true;
            return false;
        }

		/// <summary>
		/// It always reports success after deleting the native decoder.
		/// </summary>
		protected override bool ReleaseHandle()
        {
            NativeMethods.DeleteDecoder(handle);
            return true;
        }
    }

    /// <summary>
    /// Width and height in pixels of a decoded frame. default(ImageSize) is 0 by 0.
    /// </summary>
    public struct ImageSize
    {
        public readonly int Width;
        public readonly int Height;

        public ImageSize(int width, int height)
        {
            Width = width;
            Height = height;
        }
    }
}
