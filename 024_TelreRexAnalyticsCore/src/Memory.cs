/*
 * Copies raw bytes between native pointers, managed arrays and UnmanagedArray buffers; each
 * extension moves exactly array.Size bytes, so the other side must hold at least that many.
 */
using System;
using System.Runtime.InteropServices;

namespace TelreRex.Analytics.Core
{
	public static class Memory
	{
		public static unsafe void Copy(IntPtr src, IntPtr dst, int count)
		{
			Buffer.MemoryCopy(src.ToPointer(), dst.ToPointer(), count, count);
		}
	}

	public static class MemoryExtensions
	{
		public static void CopyFrom(this UnmanagedArray array, nint src)
		{
			Memory.Copy(src, array.DangerousGetHandle(), array.Size);
		}

		public static void CopyFrom(this UnmanagedArray array, byte[] src)
		{
			// Marshal.Copy throws if the managed array is shorter than Size; a longer one is only
			// partly used.
			Marshal.Copy(src, 0, array.DangerousGetHandle(), array.Size);
		}

		public static void CopyTo(this UnmanagedArray array, nint dst)
		{
			Memory.Copy(array.DangerousGetHandle(), dst, array.Size);
		}

		public static void CopyTo(this UnmanagedArray array, byte[] dst)
		{
			Marshal.Copy(array.DangerousGetHandle(), dst, 0, array.Size);
		}
	}
}
