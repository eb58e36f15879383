using System.Runtime.InteropServices;

namespace GuardantShared;

/// <summary>
/// Asks the dongle's loaded code to read DataLng bytes from address Addr.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct GrdReadCmd
{
    public uint Addr;
    public uint DataLng;
}
