/*
 * Holds a signed byte array that is marshaled inline as a fixed field of 16 elements.
 */
using System.Runtime.InteropServices;

namespace TelreRex.Analytics.Core.Services;

public struct CUuuid_st
{
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
    public sbyte[] bytes;
}
