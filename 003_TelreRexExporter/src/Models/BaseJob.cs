/*
 * Runs an export job at most once and tracks its lifecycle. Start moves a queued job to Running,
 * links the caller's token to an internal source, and awaits the subclass's ExecuteAsync. It then
 * records the outcome as Completed, Canceled or Failed (with errors), and stamps a finish time.
 * Cancel can stop a queued or running job through the internal source.
 */
using TelreRex.Exporter.Core;

namespace TelreRex.Exporter.Models;

internal abstract class BaseJob : IJobExporter
{
    public Guid Id { get; } = Guid.NewGuid();
    public DateTime CreatedAt { get; } = DateTime.UtcNow;
    public DateTime? CompletedAt { get; private set; }

    public JobStatus Status { get; set; }

    public IReadOnlyList<PipelineError> Errors { get; private set; }

    public virtual IReadOnlyList<string> OutputFiles { get; } = [];

    public abstract IUploadSessionResult SessionResult { get; protected set; }

    private double _progress;
    public double Progress => _progress;

    /// <summary>
    /// Created in Start and disposed when Start ends. A Cancel before Start finds it null and only
    /// sets Canceled, so the later Start returns at once.
    /// </summary>
    private CancellationTokenSource? _internalCts;

    public bool Cancel()
    {
        if (Status is not (JobStatus.Queued or JobStatus.Running))
            return false;

        Status = JobStatus.Canceled;
        _internalCts?.Cancel();
        return true;
    }

    public async Task Start(CancellationToken externalCancellationToken)
    {
        if (Status != JobStatus.Queued)
            return;

        Status = JobStatus.Running;

        _internalCts = CancellationTokenSource.CreateLinkedTokenSource(externalCancellationToken);
        var ct = _internalCts.Token;

        try
        {
            var progress = new Progress<double>(value =>
            {
                // Progress<T> may run this callback after ExecuteAsync returns, and the status
                // check drops such late reports. The max keeps progress from going down: reports
                // of 40 then 35 leave 40.
                if (Status == JobStatus.Running)
                    _progress = (value > _progress) ? value : _progress;
            });

            await ExecuteAsync(progress, ct);

            // If Cancel arrives while running but ExecuteAsync still returns normally, the
            // Canceled status is kept instead of Completed.
            if (Status != JobStatus.Canceled)
            {
                Status = JobStatus.Completed;
                _progress = 100;
            }
        }
        catch (OperationCanceledException)
        {
            Status = JobStatus.Canceled;
        }
        catch (PipelineException ex)
        {
            Status = JobStatus.Failed;
            Errors = ex.Errors;
            _progress = 0;
        }
        catch (Exception ex)
        {
            Status = JobStatus.Failed;
            Errors = [PipelineError.FromException("Job", ex, false)];
            _progress = 0;
        }
        finally
        {
            CompletedAt = DateTime.UtcNow;
            _internalCts?.Dispose();
        }
    }

    public void Dispose()
    {
        _internalCts?.Dispose();
    }

    protected abstract Task ExecuteAsync(IProgress<double> progress, CancellationToken ct);
}
