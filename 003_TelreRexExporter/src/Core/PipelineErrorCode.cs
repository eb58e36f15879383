namespace TelreRex.Exporter.Core;

public enum PipelineErrorCode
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
