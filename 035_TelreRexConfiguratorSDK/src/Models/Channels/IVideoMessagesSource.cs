/*
 * Defines a cancellable source of video messages, plus the reporter it calls back while starting.
 */
using TelreRex.Play.Video;

namespace TelreRex.Configurator.SDK.Models.Channels;

/// <summary>
/// Report takes a raw exception, while the other callbacks are argument-free signals for cancel,
/// permission, duplicate connection, limit and authorization outcomes.
/// </summary>
public interface IVideoMessageSourceReporter
{
    void Report(Exception exception);
    void ReportCancel();
    void ReportPermissionError();
    void ReportAlreadyConnected();
    void ReportConnectionLimit();
    void ReportUnauthorizedAccess();
}

public interface IVideoMessagesSource : IRawFrameSource, IDisposable
{
    bool UseSubstream { get; set; }
    VideoStreamMode VideoStreamMode { get; set; }

    ITimeSynchronizer<IVideoMessage> TimeSynchronizer { get; }
    /// <summary>
    /// Returns a bool for the start attempt and routes failure details through the reporter.
    /// </summary>
    Task<bool> StartAsync(IVideoMessageSourceReporter reporter, CancellationToken cancellationToken);
    void Stop();

    void RequestOneFrame();

    /// <summary>
    /// Backlog is exposed two ways: as an item count and as a time span.
    /// </summary>
    int QueueCount { get; }
    TimeSpan QueueDuration { get; }

    event EventHandler Disconnected;
}
