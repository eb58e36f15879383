/*
 * Delegate type that native code can call with a packet pointer, using cdecl.
 */
using System.Runtime.InteropServices;

namespace TelreRex.Codec.Export;

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate void PacketReceivedCallback(IntPtr packet);
