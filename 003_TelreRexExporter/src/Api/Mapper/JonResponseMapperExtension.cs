/*
 * Maps job exporters into API response objects. V1 flattens the job to a single error message, the
 * first root cause, and a single output file, the first one. V2 keeps every error, converted to
 * JobError, and the full output file list. PipelineErrorCode values are translated member by
 * member.
 */
using TelreRex.Exporter.Api.Responses;
using TelreRex.Exporter.Core;
using TelreRex.Exporter.Models;

namespace TelreRex.Exporter.Api.Mapper;

internal static class JonResponseMapperExtension
{
    public static JobResponseV1 ToResponseV1(this IJobExporter job)
    {
        return new JobResponseV1
        {
            Id = job.Id,
            Status = job.Status,
            CreatedAt = job.CreatedAt,
            CompletedAt = job.CompletedAt,
            Error = job.Errors is null ? string.Empty : job.Errors.FirstOrDefault(x => x.IsRootCause)?.Message,
            Progress = job.Progress,
            OutputFile = job.OutputFiles?.FirstOrDefault() ?? string.Empty
        };
    }

    public static JobResponseV2 ToResponseV2(this IJobExporter job)
    {
        return new JobResponseV2
        {
            Id = job.Id,
            Status = job.Status,
            CreatedAt = job.CreatedAt,
            CompletedAt = job.CompletedAt,
            Errors = job.Errors?.Select(s => s.Convert()).ToArray(),
            Progress = job.Progress,
            OutputFiles = job.OutputFiles
        };
    }

    public static JobError Convert(this PipelineError error)
    {
        return new JobError
        {
            Block = error.BlockName,
            Code = error.Code.Convert(),
            Message = error.Message,
            Root = error.IsRootCause,
        };
    }

    public static JobErrorCode Convert(this PipelineErrorCode error)
    {
        // Codes are mapped by name, not cast, so any value not listed here, including an undefined
        // numeric value, becomes Unknown.
        return error switch
        {
            PipelineErrorCode.Unknown => JobErrorCode.Unknown,
            PipelineErrorCode.ConnectionFailed => JobErrorCode.ConnectionFailed,
            PipelineErrorCode.NoFrames => JobErrorCode.NoFrames,
            PipelineErrorCode.DecodingFailed => JobErrorCode.DecodingFailed,
            PipelineErrorCode.EncodingFailed => JobErrorCode.EncodingFailed,
            PipelineErrorCode.MuxingFailed => JobErrorCode.MuxingFailed,
            PipelineErrorCode.UploadFailed => JobErrorCode.UploadFailed,
            PipelineErrorCode.FilterFailed => JobErrorCode.FilterFailed,
            PipelineErrorCode.VideoTranscodingFailed => JobErrorCode.VideoTranscodingFailed,
            _ => JobErrorCode.Unknown
        };
    }
}
