using System.Runtime.InteropServices;

namespace GuardantShared;

/// <summary>
/// The input buffer handed to the dongle's loaded code.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct InData
{
    public GrdReadCmd Cmd;
}
