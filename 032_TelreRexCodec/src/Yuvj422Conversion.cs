using System;
using System.Runtime.InteropServices;
using TelreRex.Codec.LibYuvSharp;
using TelreRex.Codec.Interop;

namespace TelreRex.Codec
{
	/// <summary>
	/// Scales the source with the 4:2:2 scaler into a full-size luma plane and two half-width chroma
	/// planes, then converts them with the 4:2:2 full-range routine.
	/// </summary>
	internal class Yuvj422Conversion : YuvConversion
	{
		public override bool ConvertToBgra(NativeMethods.AVFrame currentFrame, DecodedFrame frame, GrabOptions options)
		{
			var width = frame.Width;
			var height = frame.Height;
			var i444Stride = RoundUp(width, 16);

			// All three planes take a full 16-aligned pitch and height (the chroma planes fill half of
			// each row), so the block size is pitch times height times 3.
			var i444Temp = Marshal.AllocHGlobal(i444Stride * height * 3);
			var i444YTemp = i444Temp;
			var i444UTemp = i444YTemp + i444Stride * height;
			var i444VTemp = i444UTemp + i444Stride * height;

			var filterMode = (options & GrabOptions.PerformanceHint) != 0 
				? FilterMode.None : FilterMode.Bilinear;

			unsafe
			{
				var retValue = LibYuv.I422Scale(
					(nint) currentFrame.data[0], currentFrame.linesize[0],
					(nint) currentFrame.data[1], currentFrame.linesize[1],
					(nint) currentFrame.data[2], currentFrame.linesize[2],
					currentFrame.width, currentFrame.height,
					i444YTemp, i444Stride,
					i444UTemp, i444Stride,
					i444VTemp, i444Stride,
					width, height,
					filterMode);

				// A failed scale returns false before any pixel is written to the destination.
				if (retValue != 0)
				{
					Marshal.FreeHGlobal(i444Temp);
					return false;
				}

				retValue = LibYuv.J422ToARGB(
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
