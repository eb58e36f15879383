/*
 * Extension telling whether a processor architecture is 32- or 64-bit ARM.
 */
using System.Runtime.InteropServices;

namespace TelreRex.Analytics.Core.Helpers;

public static class ArchitectureEx
{
    public static bool IsArm(this Architecture architecture)
    {
        return architecture is Architecture.Arm or Architecture.Arm64;
    }
}
