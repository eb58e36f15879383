/*
 * Lists job failure causes by stage; Unknown is zero, so an unset value reads as Unknown.
 */
using TelreRex.Exporter.Core;

namespace TelreRex.Exporter.Api.Responses;

public enum JobErrorCode
{
    Unknown = 0,
    ConnectionFailed,
    NoFrames,
    DecodingFailed,
    EncodingFailed,
    MuxingFailed,
    UploadFailed,
    FilterFailed,
    VideoTranscodingFailed,
}
