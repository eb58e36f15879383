using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32.SafeHandles;
using TelreRex.Codec.Interop;

namespace TelreRex.Codec
{
	internal sealed class VideoDecoderHandle : SafeHandleZeroOrMinusOneIsInvalid
	{
		public const int EAgain = -11;
		public const int EndOfFile = unchecked((int) 0xDFB9B0BB);

		public CodecType CodecType { get;  }

		public VideoDecoderHandle(CodecType codecType)
			: base(true)
		{
			CodecType = codecType;
			SetHandle(NativeMethods.VideoDecoder_Create());
		}

		public void Initialize(IntPtr parameters)
		{
			var result = NativeMethods.VideoDecoder_Open(handle,
				CodecType, parameters);

			ErrorCodesHelper.ThrowIfError(result);
		}

		public bool Pop(AVFrameHandle frame)
		{
			var res = NativeMethods.VideoDecoder_Pop(handle, frame.DangerousGetHandle());
			if (res == 0)
				return true;

#if DEBUG
			ToTag("VideoDecoder_Pop", res);
#endif
				return false;
		}

		public bool Push(IntPtr data, int dataLength)
		{
			var res = NativeMethods.VideoDecoder_Push(handle, data, dataLength);
			if (res == 0)
				return true;

#if DEBUG
			ToTag("VideoDecoder_Push", res);
#endif
			return false;
		}

		public bool ProperDecode(IntPtr data, int dataLength, AVFrameHandle frame)
		{
			var res = NativeMethods.VideoDecoder_Push(handle, data, dataLength);
			if (res < 0)
				return false;

			while (res >= 0)
			{
				res = NativeMethods.VideoDecoder_Pop(handle, frame.DangerousGetHandle());
				if (res == EAgain || res == EndOfFile)
					return true;

				if (res < 0)
					return false;
			}

			return true;
		}

		public int PushPacket(IntPtr packet)
		{
			return NativeMethods.VideoDecoder_PushPacket(handle, packet);
		}

		[Conditional("DEBUG")]
		private static void ToTag(string assertText, int code)
		{
			// static const int AVERROR(int e):    = -e
			// static const int FFERRTAG(int a, int b, int c, int d) = -(MKTAG(a,b,c,d))
			// static const int MKTAG(int a, int b, int c, int d) = ((unsigned)(a) | ((unsigned)(b) << 8)| ((unsigned)(c) << 16) | ((unsigned)(d) << 24))
			// AVERROR(EAGAIN) = -11
			// FFERRTAG('E', 'O', 'F', ' ') = -541478725
			var errBytes = BitConverter.GetBytes(code);
			var errText = Encoding.ASCII.GetString(errBytes);
			_ = errText;
		}

		protected override bool ReleaseHandle()
		{
			NativeMethods.VideoDecoder_Delete(handle);
			return true;
		}
	}
}
