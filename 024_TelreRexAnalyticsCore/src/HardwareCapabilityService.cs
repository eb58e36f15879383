/*
 * Reports hardware traits. ARM is detected from the IS_ARM variable or the OS architecture, and
 * the Rockchip decoder is allowed only on ARM, every other source only elsewhere.
 */
using TelreRex.Analytics.Core.Configuration;
using System.Runtime.InteropServices;
using System.Runtime.Intrinsics.X86;

namespace TelreRex.Analytics.Core;

public class HardwareCapabilityService : IHardwareCapabilityService
{
    /// <summary>
    /// The comparison is exact, so "true" or "TRUE" in IS_ARM does not count.
    /// </summary>
    public bool IsArm =>
        Environment.GetEnvironmentVariable("IS_ARM") == "True"
        || RuntimeInformation.OSArchitecture is Architecture.Arm or Architecture.Arm64;

    public bool Avx2IsSupported => Avx2.IsSupported;

    public bool IsDecoderSupported(ProcessorSource source) =>
        IsArm
            ? source == ProcessorSource.Rockchip
            : source != ProcessorSource.Rockchip;
}
