/*
 * Copies size bytes from native memory into a new array; zero gives an empty array, and a negative
 * size throws OverflowException.
 */
using System;
using System.Runtime.InteropServices;

namespace TelreRex.Codec.Muxing
{
    internal static class MemoryCopy
    {
        public static byte[] ToManaged(IntPtr src, int size)
        {
            var dest = new byte[size];
            Marshal.Copy(src, dest, 0, dest.Length);
            return dest;
        }
    }
}
