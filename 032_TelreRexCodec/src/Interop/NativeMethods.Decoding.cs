using System;
using System.Runtime.InteropServices;

namespace TelreRex.Codec.Interop
{
    /// <summary>
    /// The decoder, frame and file calls the wrappers make beside those in NativeMethods.cs.
    /// </summary>
    internal static partial class NativeMethods
    {
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern CodecType FindDecoderType(int codecId);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern DecoderError OpenDecoderContext(IntPtr context, IntPtr codec, IntPtr parameters, HWAccelType hwAccelType);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern DecoderError OpenVideoDecoder(IntPtr context, CodecType codecType, IntPtr parameters);

        /// <summary>
        /// info points to an AudioCodecParameters.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern DecoderError OpenAudioDecoder(IntPtr context, IntPtr info, IntPtr parameters);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int PushExtraData(IntPtr context, IntPtr data, int size);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int DecodePacket(IntPtr context, ref AVPacket packet);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void FlushDecoder(IntPtr context);

        /// <summary>
        /// Returns the byte count of the 16-bit mono samples; the buffer belongs to the context.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int AACConvert(IntPtr context, ref IntPtr buffer, ref int size);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr VideoDecoder_Create();

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void VideoDecoder_Delete(IntPtr context);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern DecoderError VideoDecoder_Open(IntPtr context, CodecType codecType, IntPtr parameters);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int VideoDecoder_Push(IntPtr context, IntPtr data, int size);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int VideoDecoder_PushPacket(IntPtr context, IntPtr packet);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int VideoDecoder_Pop(IntPtr context, IntPtr frame);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr AVFrame_Create();

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void AVFrame_Delete(IntPtr frame);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool AVFrame_Fill(IntPtr frame, IntPtr data, int size, int width, int height, PixelFormat format);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern VideoPlayerException.FileCodeError Demuxer_Open(string fileName, out IntPtr demuxer);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void Demuxer_Close(IntPtr demuxer);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Demuxer_GetCodecId(IntPtr demuxer);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr Demuxer_GetCodecParameters(IntPtr demuxer);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern double Demuxer_GetFps(IntPtr demuxer);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern long Demuxer_GetFrameCount(IntPtr demuxer);

        /// <summary>
        /// The packet belongs to the demuxer until the next read; times are in milliseconds.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern VideoPlayerException.FileCodeError Demuxer_ReadPacket(IntPtr demuxer, out IntPtr packet, out long pts, out long duration);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void Demuxer_GetFrameTime(IntPtr demuxer, IntPtr frame, out long pts, out long duration);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Demuxer_Seek(IntPtr demuxer, double seconds);
    }
}
