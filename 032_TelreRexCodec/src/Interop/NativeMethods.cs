/*
 * Declares the Cdecl imports from the native codec library in three groups: decoding, export to
 * file or buffer, and muxing into memory. Each group creates an opaque context, opens it, takes
 * pushed data, and finalizes or reads from it. Each context must be deleted with its matching
 * Delete call. The managed wrappers hold these contexts in SafeHandles.
 */
using TelreRex.Codec.Export;
using TelreRex.Codec.Muxing;
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace TelreRex.Codec.Interop
{
    internal static partial class NativeMethods
    {
        /// <summary>
        /// Every import below binds to this library (TelreRex.Native.dll on Windows,
        /// libTelreRex.Native.so on Linux); a missing file or export shows up only when the first
        /// call reaches it.
        /// </summary>
        private const string DllName = "TelreRex.Native";

        #region Decoder methods
        /// <summary>
        /// Returns a codec pointer; callers treat IntPtr.Zero as not found.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr FindDecoder(CodecType codecType);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr FindDecoderByAVCodecID(int codecID);

        /// <summary>
        /// With the default marshalling, the name goes in as an ANSI string, which is enough for
        /// ASCII codec names.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr FindDecoderByName(string codecName);

        /// <summary>
        /// The returned context is owned by DecoderContextHandle, which frees it with
        /// DeleteDecoder.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr CreateDecoder();

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void DeleteDecoder(IntPtr context);

        /// <summary>
        /// Opens by codec type; OpenDecoderContext below opens with a codec pointer that was
        /// already looked up.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern DecoderError OpenDecoder(IntPtr context, CodecType codecType, IntPtr parameters);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern DecoderError OpenDecoderContext(IntPtr context, IntPtr codec, IntPtr parameters);

        /// <summary>
        /// Returns zero on success; the wrappers treat any other value as failure.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Push(IntPtr context, IntPtr data, int size);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int PushPacket(IntPtr context, IntPtr packet);

        /// <summary>
        /// Serves both Pop and PopPacket in the wrapper; ProperDecode reads its EAgain and
        /// EndOfFile results as the end of output.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Pop(IntPtr context);

        /// <summary>
        /// The delegate is marshalled as a function pointer; if the native side keeps it past the
        /// call, the managed delegate must stay referenced or the GC may collect it.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int DecodeWithCallback(IntPtr context, IntPtr data, int size, DecodeCallback callback, IntPtr state);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int DecodePacketWithCallback(IntPtr context, IntPtr packet, DecodeCallback callback, IntPtr state);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int DecodeBytes(IntPtr context, IntPtr data, int size);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int DecodePacket(IntPtr context, IntPtr packet);

        /// <summary>
        /// Cdecl matches the convention of the imports that receive it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int DecodeCallback(IntPtr state);

        /// <summary>
        /// Points to a native frame that GetCurrentFrame copies into AVFrame, so the struct layout
        /// must match the native one field for field.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetCurrentFrame(IntPtr context);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetCurrentFrameFormat(IntPtr context);
        #endregion

        #region Export methods
        /// <summary>
        /// Export contexts follow the order create, open, push, finalize, then read position and
        /// buffer, then delete.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr Export_CreateContext();

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr Export_FindExport(ExportType export_type);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr Export_FindExportByName(string export_name);

        /// <summary>
        /// The file name is marshalled as ANSI; the quality value matters only for MJPEG export.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern ExportError Export_Open(IntPtr context, ExportType export_type, CodecType codec_type, string file_name, float mjpeg_export_quality);

        /// <summary>
        /// A bool parameter is marshalled by default as a four-byte value.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern ExportError Export_PushVideo(IntPtr context, IntPtr data, int size, long timestamp, bool isKeyFrame);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern ExportError Export_PushAudio(IntPtr context, IntPtr data, int size, long timestamp);

        /// <summary>
        /// The subtitle text is passed as a string together with an explicit size.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern ExportError Export_PushSubtitle(IntPtr context, string data, int size, long timestamp, long duration);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern ExportError Export_Finalize(IntPtr context);

        /// <summary>
        /// The same delegate lifetime rule as DecodeWithCallback applies if the native side stores
        /// this callback.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Export_SetPacketRecievedCallback(IntPtr context, PacketReceivedCallback callback);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Export_GetCurrentPosition(IntPtr context);
        
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int Export_GetBufferSize(IntPtr context);
        
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr Export_GetBufferPointer(IntPtr context);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void Export_DeleteContext(IntPtr context);
        #endregion

        #region Muxing
        /// <summary>
        /// MuxerContext owns this pointer and frees it with DeleteMuxerContext.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr CreateMuxerContext();
        
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr FindMuxer(MuxerType muxerType);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr FindMuxerByName(string muxerName);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern MuxerError OpenMuxer(IntPtr context, MuxerType muxerType, CodecType codecType);

        /// <summary>
        /// MuxerContext passes timestamps as TimeSpan ticks.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern MuxerError MuxerPush(IntPtr context, IntPtr data, int size, long timestamp, bool isKeyFrame);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern MuxerError MuxerFinalize(IntPtr context);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void DeleteMuxerContext(IntPtr context);

        /// <summary>
        /// MuxerContext uses this position, not the buffer size, as the number of bytes to copy
        /// out.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int MuxerGetCurrentPosition(IntPtr context);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int MuxerGetBufferSize(IntPtr context);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr MuxerGetBufferPointer(IntPtr context);
        #endregion
    }
}
