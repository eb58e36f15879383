/*
 * Converts pixel data between two image descriptions with one native call. Both ConvertFormats
 * overloads copy the source and destination plane pointers, strides, sizes and formats into a
 * reused parameter block. They then set the colour-inversion and resize-filter fields from
 * GrabOptions and report success when the native call returns a positive value. Each instance
 * keeps its own block, and StreamDecoderEx holds one instance per thread.
 */
using System;
using TelreRex.Codec.Interop;

namespace TelreRex.Codec
{
    public class FormatConverter : IFormatConverter
    {
        /// <summary>
        /// The source here is a native frame header, as read from a decoder's current frame.
        /// </summary>
        internal bool ConvertFormats(ref NativeMethods.AVFrame srcFrame, DecodedFrame dstFrame, GrabOptions options)
        {
            var conversionParameters = _parameters;
            Fill(ref srcFrame, ref conversionParameters.src);
            Fill(dstFrame, ref conversionParameters.dst);
            // InvertedColors sets invertYUV420Planes to 1, and its absence sets it to 0.
            conversionParameters.invertYUV420Planes = (options & GrabOptions.InvertedColors) != 0 ? 1 : 0;
            // PerformanceHint selects point sampling; otherwise bilinear filtering is used.
            conversionParameters.resizeMode = (options & GrabOptions.PerformanceHint) != 0
                ? NativeMethods.ResizeMode.SWS_POINT
                : NativeMethods.ResizeMode.SWS_BILINEAR;

            return NativeMethods.ConvertFormats(ref conversionParameters) > 0;
        }

        public bool ConvertFormats(DecodedFrame srcFrame, DecodedFrame dstFrame, GrabOptions options)
        {
            var conversionParameters = _parameters;
            Fill(srcFrame, ref conversionParameters.src);
            Fill(dstFrame, ref conversionParameters.dst);
            conversionParameters.invertYUV420Planes = (options & GrabOptions.InvertedColors) != 0 ? 1 : 0;
            conversionParameters.resizeMode = (options & GrabOptions.PerformanceHint) != 0
                ? NativeMethods.ResizeMode.SWS_POINT
                : NativeMethods.ResizeMode.SWS_BILINEAR;

            return NativeMethods.ConvertFormats(ref conversionParameters) > 0;
        }

        /// <summary>
        /// Only the first three planes are filled, and slots 3 to 7 of the eight-slot arrays keep
        /// their earlier values.
        /// </summary>
        private static void Fill(DecodedFrame frame, ref NativeMethods.ImageParams parameters)
        {
            parameters.data[0] = frame.Data0;
            parameters.data[1] = frame.Data1;
            parameters.data[2] = frame.Data2;
            parameters.stride[0] = frame.Stride0;
            parameters.stride[1] = frame.Stride1;
            parameters.stride[2] = frame.Stride2;
            parameters.width = frame.Width;
            parameters.height = frame.Height;
            parameters.format = frame.PixelFormat;
        }

        /// <summary>
        /// The same mapping applies to a native frame, where linesize supplies the strides.
        /// </summary>
        private static void Fill(ref NativeMethods.AVFrame frame, ref NativeMethods.ImageParams parameters)
        {
            parameters.data[0] = frame.data[0];
            parameters.data[1] = frame.data[1];
            parameters.data[2] = frame.data[2];
            parameters.stride[0] = frame.linesize[0];
            parameters.stride[1] = frame.linesize[1];
            parameters.stride[2] = frame.linesize[2];
            parameters.width = frame.width;
            parameters.height = frame.height;
            parameters.format = frame.format;
        }

        /// <summary>
        /// This is the template for every conversion. It has eight plane slots, as in an AVFrame,
        /// and width, height -1 and format None until Fill writes them.
        /// </summary>
        private readonly NativeMethods.ConversionParams _parameters = new NativeMethods.ConversionParams
        {
            src = new NativeMethods.ImageParams
            {
                data = new IntPtr[8],
                stride = new int[8],
                width = -1,
                height = -1,
                format = PixelFormat.None
            },
            dst = new NativeMethods.ImageParams
            {
                data = new IntPtr[8],
                stride = new int[8],
                width = -1,
                height = -1,
                format = PixelFormat.None
            },
            invertYUV420Planes = 0,
            resizeMode = NativeMethods.ResizeMode.SWS_BILINEAR
        };
    }
}
