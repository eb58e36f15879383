/*
 * Scales a 4:4:4 frame into three full-resolution temporary planes at the target size, then
 * converts them with the full-range 4:4:4 routine into frame.Data0. PerformanceHint switches
 * scaling from bilinear to no filtering, and the buffer is freed on both exit paths.
 */
using System;
using System.Runtime.InteropServices;
using TelreRex.Codec.LibYuvSharp;
using TelreRex.Codec.Interop;

namespace TelreRex.Codec
{
	internal class Yuvj444Conversion : YuvConversion
	{
		public override bool ConvertToBgra(NativeMethods.AVFrame currentFrame, DecodedFrame frame, GrabOptions options)
		{
			var width = frame.Width;
			var height = frame.Height;
			var i444Stride = RoundUp(width, 16);

			// Three full-size planes at the padded stride: at 100x10 this is 112*10*3 = 3360
			// bytes.
			var i444Temp = Marshal.AllocHGlobal(i444Stride * height * 3);
			var i444YTemp = i444Temp;
			var i444UTemp = i444YTemp + i444Stride * height;
			var i444VTemp = i444UTemp + i444Stride * height;

			var filterMode = (options & GrabOptions.PerformanceHint) != 0
				? FilterMode.None : FilterMode.Bilinear;

			unsafe
			{
				var retValue = LibYuv.I444Scale(
					(nint) currentFrame.data[0], currentFrame.linesize[0],
					(nint) currentFrame.data[1], currentFrame.linesize[1],
					(nint) currentFrame.data[2], currentFrame.linesize[2],
					currentFrame.width, currentFrame.height,
					i444YTemp, i444Stride,
					i444UTemp, i444Stride,
					i444VTemp, i444Stride,
					width, height,
					filterMode);

				// A scaling failure frees the buffer and returns false before any output is
				// written.
				if (retValue != 0)
				{
					Marshal.FreeHGlobal(i444Temp);
					return false;
				}

				retValue = LibYuv.J444ToARGB(
					i444YTemp, i444Stride,
					i444UTemp, i444Stride,
					i444VTemp, i444Stride,
					frame.Data0, frame.Stride0,
					frame.Width, frame.Height);

				Marshal.FreeHGlobal(i444Temp);

				return retValue == 0;
			}
		}
	}
}
