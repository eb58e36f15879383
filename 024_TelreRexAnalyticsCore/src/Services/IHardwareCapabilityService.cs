using TelreRex.Analytics.Core.Configuration;
using TelreRex.Analytics.Core.Types;

namespace TelreRex.Analytics.Core.Services;

//
// Service Capability is thought as features and limitation
// This service should provide answers on hardware/OS limitation.
//
// An example, there is GPU Decoder. It doesn't support BGR24 format. So, Capability Service should have answer
// on can it (GPU decoder) create decoder BGR24 format or not
//
public interface IHardwareCapabilityService
{
    bool IsArm { get; }
    bool IsContainered { get; }
    bool Avx2IsSupported { get; }
    /// <summary>
    /// Decided per ProcessorSource, since support depends on the decoder and the pixel format it
    /// needs.
    /// </summary>
    bool IsDecoderSupported(ProcessorSource source);
    OsPlatforms GetOperatingSystem();
}
