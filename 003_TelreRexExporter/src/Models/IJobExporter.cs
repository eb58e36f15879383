/*
 * Exposes one export job's id, timestamps, status, progress, errors, output files and upload
 * result, and lets callers start or cancel it and dispose it.
 */
using TelreRex.Exporter.Core;

namespace TelreRex.Exporter.Models;

internal interface IJobExporter : IDisposable
{
    Guid Id { get; }
    DateTime CreatedAt { get; }
    DateTime? CompletedAt { get; }
    JobStatus Status { get; }
    double Progress { get; }
    IReadOnlyList<PipelineError> Errors { get; }
    IReadOnlyList<string> OutputFiles { get; }
    IUploadSessionResult SessionResult { get; }
    Task Start(CancellationToken cancellationToken);
    bool Cancel();
}
