using System;
using System.Runtime.InteropServices;

namespace TelreRex.Codec.Interop
{
    /// <summary>
    /// Picture conversion (libswscale) and the PNG encoder.
    /// </summary>
    internal static partial class NativeMethods
    {
        /// <summary>
        /// libswscale's scaling flags.
        /// </summary>
        public enum ResizeMode
        {
            SWS_BILINEAR = 2,
            SWS_POINT = 0x10
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct ImageParams
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public IntPtr[] data;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public int[] stride;

            public int width;
            public int height;
            public PixelFormat format;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct ConversionParams
        {
            public ImageParams src;
            public ImageParams dst;
            public int invertYUV420Planes;
            public ResizeMode resizeMode;
        }

        /// <summary>
        /// Returns the height written, or zero or less when the conversion failed.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ConvertFormats(ref ConversionParams parameters);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr CreatePngEncoder();

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void DeletePngEncoder(IntPtr encoder);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern DecoderError OpenPngEncoder(IntPtr encoder, int width, int height, int format);

        [DllImport(DllName, EntryPoint = "PushPngEncoderFrame", CallingConvention = CallingConvention.Cdecl)]
        public static extern int PushPngEncoder(IntPtr encoder, AVFrameHandle frame);

        /// <summary>
        /// data holds a packed picture in the format given at open; zero means a packet is ready.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int PushPngEncoder(IntPtr encoder, IntPtr data, int size);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int PopPngEncoder(IntPtr encoder, ref IntPtr packet);
    }
}
