/*
 * Owns a native AVFrame from AVFrame_Create, exposes its fields as a marshalled struct, and frees
 * it with AVFrame_Delete when the handle is released.
 */
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using TelreRex.Codec.Interop;

namespace TelreRex.Codec
{
	public class AVFrameHandle : SafeHandleZeroOrMinusOneIsInvalid
	{
		public AVFrameHandle() : base(true)
		{
			SetHandle(NativeMethods.AVFrame_Create());
		}

		internal NativeMethods.AVFrame GetFrame()
		{
			return Marshal.PtrToStructure<NativeMethods.AVFrame>(handle);
		}

		protected override bool ReleaseHandle()
		{
			NativeMethods.AVFrame_Delete(handle);
			return true;
		}
	}
}
