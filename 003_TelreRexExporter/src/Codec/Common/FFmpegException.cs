using FFmpeg.AutoGen;
using TelreRex.Exporter.Core;

namespace TelreRex.Exporter.Codec.Common;

/// <summary>
/// A failed FFmpeg call, with the kind of pipeline failure it stands for.
/// </summary>
public sealed class FFmpegException(string message, PipelineErrorCode code) : Exception(message)
{
    public PipelineErrorCode Code { get; } = code;

    /// <summary>
    /// Returns a non-negative result; a negative one (an AVERROR) becomes an exception that names
    /// the operation and FFmpeg's text for the error.
    /// </summary>
    public static unsafe int ThrowIfError(int result, string operation, PipelineErrorCode code)
    {
        if (result >= 0)
        {
            return result;
        }

        const int size = 256;
        var buffer = stackalloc byte[size];
        ffmpeg.av_strerror(result, buffer, size);
        throw new FFmpegException($"{operation}: {new string((sbyte*)buffer)}", code);
    }
}
