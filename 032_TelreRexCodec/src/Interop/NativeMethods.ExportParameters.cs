using System;
using System.Runtime.InteropServices;
using TelreRex.Codec.Export;

namespace TelreRex.Codec.Interop
{
    /// <summary>
    /// The export calls that carry the frame, audio, watermark and rotation settings.
    /// </summary>
    internal static partial class NativeMethods
    {
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern ExportError Export_OpenWithParameters(IntPtr context, ref ExportParameters parameters, byte[] watermark, ref WatermarkInfo watermarkInfo);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern ExportError Export_PushVideoWithTimestamp(IntPtr context, IntPtr data, int size, long timestamp, bool isKeyFrame, byte[] timestampWatermark, ref WatermarkInfo watermarkInfo);
    }
}
