using System;
using System.Runtime.InteropServices;
using TelreRex.Codec.LibYuvSharp;
using TelreRex.Codec.Interop;

namespace TelreRex.Codec
{
	/// <summary>
	/// Scales a 4:2:0 frame to the target size. It can invert the chroma, then converts to BGRA
	/// with the limited-range or full-range matrix.
	/// </summary>
	internal class Yuv420Conversion : YuvConversion
	{
		public override bool ConvertToBgra(NativeMethods.AVFrame currentFrame, DecodedFrame frame, GrabOptions options)
		{
			var width = frame.Width;
			var height = frame.Height;
			// Chroma height rounds up, so height 5 gives 3 chroma rows.
			var halfHeight = (height + 1) >> 1;

			var i420UTempWidth = RoundUp(width, 16); // 16 is the - alignment
			// Chroma pitch is half the aligned luma pitch: 112 gives 56.
			var halfWidth = i420UTempWidth >> 1;

			// One block holds the luma plane followed by two quarter-size chroma planes.
			var i420Temp = Marshal.AllocHGlobal(i420UTempWidth * height + 2 * halfWidth * halfHeight);
			var i420YTemp = i420Temp;
			var i420VTemp = i420YTemp + i420UTempWidth * height;
			var i420UTemp = i420VTemp + halfWidth * halfHeight;

			var filterMode = (options & GrabOptions.PerformanceHint) != 0
				? FilterMode.None : FilterMode.Bilinear;

			var retValue = LibYuv.I420Scale(
				(nint)currentFrame.data[0], currentFrame.linesize[0],
				(nint)currentFrame.data[1], currentFrame.linesize[1],
				(nint)currentFrame.data[2], currentFrame.linesize[2],
				currentFrame.width, currentFrame.height,
				i420YTemp, i420UTempWidth,
				i420VTemp, halfWidth,
				i420UTemp, halfWidth,
				width, height,
				filterMode);

			if (retValue != 0)
			{
				Marshal.FreeHGlobal(i420Temp);
				return false;
			}

			var inverted = currentFrame.format;
			if ((options & GrabOptions.InvertedColors) != 0)
			{
				// Planar layouts invert each chroma plane separately. NV12 and NV21 invert one
				// region of twice the size starting at the first chroma plane.
				if (inverted == PixelFormat.YUV420P || inverted == PixelFormat.YUVJ420P)
				{
					InvertPlane(i420VTemp, halfWidth * halfHeight);
					InvertPlane(i420UTemp, halfWidth * halfHeight);
				}
				else if (inverted == PixelFormat.NV12 || inverted == PixelFormat.NV21)
					InvertPlane(i420VTemp, 2 * halfWidth * halfHeight);
			}

			// The full-range matrix is used only for YUVJ420P without WideRange.
			if (currentFrame.format != PixelFormat.YUVJ420P || (options & GrabOptions.WideRange) != 0)
				retValue = LibYuv.I420ToARGB(
					i420YTemp, i420UTempWidth,
					i420VTemp, halfWidth,
					i420UTemp, halfWidth,
					frame.Data0, frame.Stride0,
					width, height);
			else
				retValue = LibYuv.J420ToARGB(
					i420YTemp, i420UTempWidth,
					i420VTemp, halfWidth,
					i420UTemp, halfWidth,
					frame.Data0, frame.Stride0,
					width, height);

			Marshal.FreeHGlobal(i420Temp);

			return retValue == 0;
		}
	}
}
