/*
 * Base class for a single export run over a time range taken from an ExportTaskInfo. The
 * constructor subscribes to the source's end-of-recording and disconnect events, and subclasses
 * react by overriding the virtual handlers. Start runs the subclass's ExecuteAsync under a linked
 * cancellation token and returns Result, which the subclass sets. Any exception becomes a failed
 * result. Dispose unsubscribes, cancels a run that is still going, and disposes the source, so the
 * task owns it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Codec.Interop;

namespace TelreRex.Export;

public abstract class ExportTask : IDisposable
{
    protected abstract Task ExecuteAsync(IProgress<double> progress, CancellationToken cancellationToken);

    public ExportTaskResult Result { get; protected set; }

    protected IExportSource VideoSource { get; }
    protected string FilePath { get; }
    protected DateTime StartTime { get; }
    protected DateTime EndTime { get; }

    private CancellationTokenSource Cancellation { get; set; }

    public ExportTask(IExportSource videoSource, ExportTaskInfo exportTaskInfo)
    {
        if (exportTaskInfo == null)
            throw new ArgumentNullException(nameof(exportTaskInfo));

        VideoSource = videoSource ?? throw new ArgumentNullException(nameof(videoSource));
        // A missing start or end time throws ArgumentException, with the property name as its
        // message.
        StartTime = exportTaskInfo.StartTime ?? throw new ArgumentException(nameof(exportTaskInfo.StartTime));
        EndTime = exportTaskInfo.EndTime ?? throw new ArgumentException(nameof(exportTaskInfo.EndTime));
        FilePath = exportTaskInfo.FilePath;

        VideoSource.EndOfRecording += Subscription_EndOfRecording;
        VideoSource.Disconnected += Subscription_Disconnected;
    }

    protected virtual void Subscription_EndOfRecording(object sender, EventArgs e)
    {
    }

    private void Subscription_Disconnected(object sender, EventArgs e)
    {
        OnServerDisconnected();
    }

    protected virtual void OnServerDisconnected()
    {
    }

    public async Task<ExportTaskResult> Start(IProgress<double> progress, CancellationToken cancellationToken)
    {
        if (progress == null)
            throw new ArgumentNullException(nameof(progress));

        try
        {
            // A linked source lets Dispose cancel the run even when the caller's token is never
            // cancelled.
            using (Cancellation = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
            {
                await ExecuteAsync(progress, Cancellation.Token).ConfigureAwait(false);
            }
            Cancellation = null;
        }
        catch (Exception e)
        {
            Cancellation = null;
            Result = new FailedExportTaskResult(ExportError.ExportFail, e.Message);
        }

        // If ExecuteAsync finishes without assigning Result, this returns whatever Result held
        // before, which may be null.
        return Result;
    }

    public virtual void Dispose()
    {
        VideoSource.EndOfRecording -= Subscription_EndOfRecording;
        VideoSource.Disconnected -= Subscription_Disconnected;

        if (Cancellation != null && !Cancellation.IsCancellationRequested)
        {
            Cancellation.Cancel();
        }

        // The source is disposed last, after the handlers are removed, so no event reaches this
        // task during teardown.
        VideoSource.Dispose();
    }

    protected string GetDefaultFileName()
    {
        var cameraName = ExportHelper.RemoveChars(VideoSource.ChannelName ?? string.Empty);
        // Start and end on the same day give the full sortable start time followed only by the end
        // time of day, and otherwise both full timestamps.
        var fromToString = StartTime.Date == EndTime.Date
               ? $"{StartTime:s}-{EndTime:T}"
               : $"{StartTime:s}-{EndTime:s}";

        // Colons from the time formats are replaced with dots, because ':' is not allowed in
        // Windows file names.
        fromToString = fromToString.Replace(':', '.');

        return "Экспорт " + cameraName + " " + fromToString;
    }
}
