using TelreRex.Exporter.Codec.Common;

namespace TelreRex.Exporter.Core;

/// <summary>
/// One failure of an export: the block it happened in, its kind and whether it is the root cause
/// (the first failure) or a consequence of it.
/// </summary>
public sealed record PipelineError(string BlockName, PipelineErrorCode Code, string Message, bool IsRootCause)
{
    public static PipelineError FromException(string blockName, Exception exception, bool isRootCause)
        => new(blockName, CodeOf(blockName, exception), exception.Message, isRootCause);

    private static PipelineErrorCode CodeOf(string blockName, Exception exception) => exception switch
    {
        FFmpegException ffmpeg => ffmpeg.Code,
        HttpRequestException => PipelineErrorCode.UploadFailed,
        _ when blockName == "ArchiveConnection" => PipelineErrorCode.ConnectionFailed,
        _ => PipelineErrorCode.Unknown
    };
}
