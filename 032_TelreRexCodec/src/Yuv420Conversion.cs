/*
 * Scales a 4:2:0 frame into a temporary I420 buffer at the target size, optionally inverts its
 * chroma, and then converts it to ARGB into frame.Data0. The buffer is freed on every return path.
 */
using System;
using System.Runtime.InteropServices;
using TelreRex.Codec.LibYuvSharp;
using TelreRex.Codec.Interop;

namespace TelreRex.Codec
{
	internal class Yuv420Conversion : YuvConversion
	{
		public override bool ConvertToBgra(NativeMethods.AVFrame currentFrame, DecodedFrame frame, GrabOptions options)
		{
			var width = frame.Width;
			var height = frame.Height;
			// Rounds up for odd heights, so a height of 5 gives 3 chroma rows.
			var halfHeight = (height + 1) >> 1;

			var i420YStride = RoundUp(width, 16); // 16 is the - alignment
			// Chroma width is half of the padded luma stride: a width of 100 gives a stride of 112
			// and a chroma width of 56.
			var halfWidth = i420YStride >> 1;

			// The luma plane and the two chroma planes sit back to back. At 100x5 this is 112*5 +
			// 2*56*3 = 896 bytes.
			var i420Temp = Marshal.AllocHGlobal(i420YStride * height + 2 * halfWidth * halfHeight);
			var i420YTemp = i420Temp;
			var i420UTemp = i420YTemp + i420YStride * height;
			var i420VTemp = i420UTemp + halfWidth * halfHeight;

			var filterMode = (options & GrabOptions.PerformanceHint) != 0
				? FilterMode.None : FilterMode.Bilinear;

			var retValue = LibYuv.I420Scale(
				(nint)currentFrame.data[0], currentFrame.linesize[0],
				(nint)currentFrame.data[1], currentFrame.linesize[1],
				(nint)currentFrame.data[2], currentFrame.linesize[2],
				currentFrame.width, currentFrame.height,
				i420YTemp, i420YStride,
				i420UTemp, halfWidth,
				i420VTemp, halfWidth,
				width, height,
				filterMode);

			if (retValue != 0)
			{
				Marshal.FreeHGlobal(i420Temp);
				return false;
			}

			var format = currentFrame.format;
			if ((options & GrabOptions.InvertedColors) != 0)
			{
				if (format == PixelFormat.YUV420P || format == PixelFormat.YUVJ420P)
				{
					InvertPlane(i420UTemp, halfWidth * halfHeight);
					InvertPlane(i420VTemp, halfWidth * halfHeight);
				}
				else if (format == PixelFormat.NV12 || format == PixelFormat.NV21)
					InvertPlane(i420UTemp, 2 * halfWidth * halfHeight);
			}

			// Only a YUVJ420P source without WideRange uses the full-range J420 conversion; every
			// other case uses I420.
			if (currentFrame.format != PixelFormat.YUVJ420P || (options & GrabOptions.WideRange) != 0)
				retValue = LibYuv.I420ToARGB(
					i420YTemp, i420YStride,
					i420UTemp, halfWidth,
					i420VTemp, halfWidth,
					frame.Data0, frame.Stride0,
					width, height);
			else
				retValue = LibYuv.J420ToARGB(
					i420YTemp, i420YStride,
					i420UTemp, halfWidth,
					i420VTemp, halfWidth,
					frame.Data0, frame.Stride0,
					width, height);

			Marshal.FreeHGlobal(i420Temp);

			return retValue == 0;
		}
	}
}
