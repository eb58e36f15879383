/*
 * Wraps a native decoder context in a SafeHandle, so the context is deleted once, on Dispose or
 * finalization. The constructor only allocates the context; Initialize must run next to open it
 * for the chosen codec. After that, data goes in with Push or PushPacket and frames come out with
 * Pop. GetCurrentFrame reads the frame produced by the last successful pop. The raw int results of
 * the native calls are folded to bool, except for PushPacket and PopPacket, which return them
 * unchanged.
 */
using Microsoft.Win32.SafeHandles;
using TelreRex.Codec.Interop;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;

namespace TelreRex.Codec.Export
{
    internal sealed class DecoderContextHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        /// <summary>
        /// Pop results that ProperDecode treats as the normal end of draining rather than an error.
        /// </summary>
        public const int EAgain = -11;
        // 'E', 'O', 'F', ' '
        public const int EndOfFile = -541478725;

        public CodecType CodecType { get; }

        /// <summary>
        /// Read only by Initialize, so it must be set before that call to have any effect.
        /// </summary>
        public bool UseQuickSyncVideo { get; set; }

        /// <summary>
        /// Passing true makes the handle owned, so ReleaseHandle runs; a zero or -1 pointer from
        /// CreateDecoder leaves the handle invalid and ReleaseHandle is not called.
        /// </summary>
        public DecoderContextHandle(CodecType codecType) : base(true)
        {
            CodecType = codecType;
            var handle = NativeMethods.CreateDecoder();
            SetHandle(handle);
        }

        /// <summary>
        /// H264 and H265 are opened from a codec pointer so that a named decoder can be chosen.
        /// Every other codec is opened by its type. A nonzero DecoderError throws.
        /// </summary>
        public void Initialize(IntPtr parameters)
        {
            DecoderError errorCode;
            if(CodecType == CodecType.H264 || CodecType == CodecType.H265)
            {
                var codec = FindDecoder();
                errorCode = NativeMethods.OpenDecoderContext(handle, codec, parameters);
            }
            else
            {
                errorCode = NativeMethods.OpenDecoder(handle, CodecType, parameters);
            }

            errorCode.ThrowIfError();
        }

        private IntPtr FindDecoder()
        {
            var codec = IntPtr.Zero;
            if(UseQuickSyncVideo)
            {
                if(CodecType == CodecType.H264)
                {
                    codec = NativeMethods.FindDecoderByName("h264_qsv");
                }
                else if(CodecType == CodecType.H265)
                {
                    codec = NativeMethods.FindDecoderByName("hevc_qsv");
                }
            }

            // A zero pointer means no codec was picked by name, because the flag is off, the codec
            // has no named variant, or the lookup found nothing. In each of these cases the
            // decoder is looked up by codec type instead.
            if(codec == IntPtr.Zero)
            {
                codec = NativeMethods.FindDecoder(CodecType);
            }

            return codec;
        }

        /// <summary>
        /// Any nonzero result, including EAgain, is reported as false.
        /// </summary>
        public bool Pop()
        {
            if (NativeMethods.Pop(handle) == 0)
            {
                return true;
            }

            return false;
        }

        public bool Push(IntPtr data, int dataLength)
        {
            if(NativeMethods.Push(handle, data, dataLength) == 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Pushes once, then pops until the decoder has nothing more to give. For example, pops
        /// returning 0, 0, then EAgain give two frames and return true. Any other negative pop
        /// result returns false.
        /// </summary>
        public bool ProperDecode(IntPtr data, int dataLength)
        {
            int lastPushResult = NativeMethods.Push(handle, data, dataLength);
            if (lastPushResult < 0)
            {
                // Если мы дошли сюда - ошибка в деле.
                return false;
            }

            while(true)
            {
                if(lastPushResult >= 0)
                {
                    lastPushResult = NativeMethods.Pop(handle);

                    // декодер text SSA может вернуть EAGAIN, но тогда очевидно нужно прерывать обработку
                    if(lastPushResult == EAgain || lastPushResult == EndOfFile)
                    {
                        break;
                    }

                    if(lastPushResult < 0)
                    {
                        return false;
                    }
                }
                else 
                {
                    break;
                }
            }

            return true;
        }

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
            var errorCode = NativeMethods.DecodeBytes(handle, data, dataLength);
            if (errorCode == 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// PtrToStructure makes a managed copy of the struct, but its data pointers still point
        /// into native frame buffers.
        /// </summary>
        public NativeMethods.AVFrame GetCurrentFrame()
        {
            var result = Marshal.PtrToStructure<NativeMethods.AVFrame>(NativeMethods.GetCurrentFrame(handle));
            return result;
        }

        [Conditional("DEBUG")]
        static void ToTag(string assertText, int code)
        {
            var utf8 = BitConverter.GetBytes(code);
            var str = Encoding.ASCII.GetString(utf8);
        }

        public bool Decode(IntPtr packet)
        {
            var errorCode = NativeMethods.DecodePacket(handle, packet);
            if (errorCode == 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returning true tells the runtime the release succeeded; DeleteDecoder reports nothing
        /// back.
        /// </summary>
        protected override bool ReleaseHandle()
        {
            NativeMethods.DeleteDecoder(handle);
            return true;
        }
    }
}
