/*
 * Turns recognized QR verification events into alarm events by starting one background certificate
 * lookup per event and collecting finished lookups on later calls. Pending lookups are kept in a
 * dictionary keyed by event ID, so a repeated batch containing the same event starts no new
 * lookup. All lookups share one cancellation source, which Dispose cancels.
 */
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using TelreRex.Analytics.Core.Services;
using System;

#pragma warning disable CS0618 // Type or member is obsolete
namespace TelreRex.Analytics.Core.AlarmEvents;

[Obsolete("Not actual", false)]
public class QrVerificationEventsChecker : IAlarmEventsChecker, IDisposable
{
    private readonly ILogger<CodeAlarmEventsChecker> _logger;
    private readonly CovidCertResponseService _certResponseService;
    /// <summary>
    /// Pending lookups keyed by cause event ID. An entry leaves only when its result is collected
    /// for the matching channel, so faulted or canceled entries stay.
    /// </summary>
    private readonly Dictionary<Guid, Task<QrVerificationAlarmEvent>> _tasksFetchData = new ();
    private readonly CancellationTokenSource _lifetime = new ();

    public QrVerificationEventsChecker([NotNull] CovidCertResponseService service, [NotNull] ILogger<CodeAlarmEventsChecker> logger)
    {
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _certResponseService = service ?? throw new ArgumentNullException(nameof(service));
    }

    public IReadOnlyList<InfoEventBase> CheckConditions(IReadOnlyList<AnalyticsEvent> events, Lazy<IReadOnlyList<ChannelsGroup>> _,
        int channelID)
    {
        var qrEvents = events.OfType<QrVerificationEvent>().Where(x => x.Recognized);
        foreach (var qrEvent in qrEvents)
        {
            if(!_tasksFetchData.ContainsKey(qrEvent.ID))
                _tasksFetchData[qrEvent.ID] = _certResponseService.RunAsync(channelID, qrEvent, _lifetime.Token);
        }

        // Only lookups that ran to completion and belong to the calling channel are returned;
        // finished results for other channels wait for a call with that channel ID. Reading Result
        // does not block here because the status was checked first.
        var completeTasks = _tasksFetchData
            .Where(c => c.Value.Status == TaskStatus.RanToCompletion)
            .Select(v => v.Value)
            .Where(x => x.Result.ChannelID == channelID)
            .Select(x => x.Result).ToList();
        foreach (var task in completeTasks)
        {
            // Removal relies on the result's CauseEvent.ID being equal to the key the task was
            // stored under.
            _tasksFetchData.Remove(task.CauseEvent.ID);
        }

        #region Log when past issue wasn't resolved
        
        var faulted = _tasksFetchData
            .Where(x => x.Value.Status == TaskStatus.Faulted || x.Value.Status == TaskStatus.Canceled)
            .ToList();
        // Faulted or canceled lookups are never removed, so this warning repeats on every later
        // call.
        if (faulted.Any())
        {
            _logger.LogWarning("Not disposed tasks!");
        }
        
        #endregion
        return completeTasks;
    }

    public void Dispose()
    {
        // Cancelling first tells pending lookups to stop before the source is disposed.
        _lifetime.Cancel();
        _lifetime.Dispose();
    }
}
#pragma warning restore CS0618 // Type or member is obsolete
