namespace TelreRex.Analytics.Core.Types;

/// <summary>
/// Why a channel is not working well.
/// </summary>
public enum StatusCause
{
    ZeroProcessingSpeed,
    ZeroDecodingSpeed,
    ZeroSourceReciveSpeed,
    LargeLagTime,
    HasReconnection,
    DecodingHasSkippedFrames,
    ProcessingHasSkippedFrames,
    MissingKey,
    MissingLicense,
    PlateCoreInternalServiceError,
    PlateCoreLicenseBusy,
}
