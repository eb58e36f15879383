// Stand-in for the dongle vendor's .NET API: what a search by device number finds.
using System.Runtime.InteropServices;

namespace Guardant;

[StructLayout(LayoutKind.Sequential)]
public struct GrdFindInfo2
{
}
