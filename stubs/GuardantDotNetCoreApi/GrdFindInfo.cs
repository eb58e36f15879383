// Stand-in for the dongle vendor's .NET API: what a dongle search asks for and finds.
using System.Runtime.InteropServices;

namespace Guardant;

[StructLayout(LayoutKind.Sequential)]
public struct GrdFindInfo
{
}
