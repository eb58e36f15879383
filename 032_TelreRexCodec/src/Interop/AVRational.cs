/*
 * Native rational layout: two ints, a numerator over a denominator.
 */
using System.Runtime.InteropServices;

namespace TelreRex.Codec.Interop;

[StructLayout(LayoutKind.Sequential)]
public struct AVRational
{
    public int num;
    public int den;
}
