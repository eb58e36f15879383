/*
 * Computes a player start position ten minutes before the end of the newest record. It takes the
 * last entry of the source's day list, waiting for the list to change if it is empty. It then
 * fetches that day's records and uses the end of the last one. A timeout, cancellation, error or
 * missing data yields DateTime.MinValue. Errors from reading days or records are passed to the
 * reporter.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Client.SDK;
using TelreRex.Enterprise.Domain.Shared;
using TelreRex.UICommon.Collections;

namespace TelreRex.Client.Models;

public class SetPlayerOnLastRecordStrategy : IPlayerInitialPositionStrategy
{
    /// <summary>
    /// For example, if the last record ends at 14:30, the returned position is 14:20.
    /// </summary>
    private static readonly TimeSpan InitialPositionPreemption = TimeSpan.FromMinutes(10);
    
    private readonly IPlayerErrorsReporter _reporter;

    public SetPlayerOnLastRecordStrategy(IAppEventsLog appEventsLog)
    {
        _reporter = new PlayerErrorsReporter(appEventsLog);
    }
    
    public async Task<DateTime> GetInitialPositionAsync(IRecordsSource recordsSource, CancellationToken cancellationToken)
    {
        var days = recordsSource.Days;
        
        // The linked token fires on either the fixed player timeout or the caller's cancellation,
        // and both lookups below share it.
        using var cancellation = new CancellationTokenSource(Timeouts.PlayerOperationsTimeout);
        using var fullToken = CancellationTokenSource.CreateLinkedTokenSource(cancellation.Token, cancellationToken);

        var (success, lastDay) = await GetLastDay(days, fullToken.Token).ConfigureAwait(false);

        if (!success)
        {
            return DateTime.MinValue;
        }
        
        var (hasLastRecord, newPosition) = await GetLastRecord(lastDay, recordsSource, 
            fullToken.Token).ConfigureAwait(false);
        
        if (!hasLastRecord)
        {
            return DateTime.MinValue;
        }

        return newPosition.Subtract(InitialPositionPreemption);
    }

    private async Task<(bool, DateTime)> GetLastDay(
        IReadOnlyObservableCollection<DateTime> days,
        CancellationToken cancellationToken)
    {
        TaskCompletionSource<object?> getDaysCompletion;

        // The count check and the subscription both happen under the collection's SyncRoot.
        lock (days.SyncRoot)
        {
            if (days.Count > 0)
            {
                return (true, days.Last());
            }

            // RunContinuationsAsynchronously keeps the code after the await from running inline
            // inside the CollectionChanged handler.
            getDaysCompletion = new TaskCompletionSource<object?>(
                TaskCreationOptions.RunContinuationsAsynchronously);

            days.CollectionChanged += OnDaysChanged;
        }

        // The registration is disposed once the wait ends, so a later cancellation has no effect
        // on the completion source.
        using (cancellationToken.Register(() => getDaysCompletion.TrySetCanceled()))
        {
            try
            {
                await getDaysCompletion.Task.ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                // The handler removes itself only when it fires, so on a timeout or cancellation
                // it must be detached here.
                days.CollectionChanged -= OnDaysChanged;

                return (false, DateTime.MinValue);
            }
            catch (Exception e)
            {
                days.CollectionChanged -= OnDaysChanged;
                _reporter.GetDaysListError(e);
                return (false, DateTime.MinValue);
            }
        }

        // Any change completes the wait, including one that leaves the list empty, so the count is
        // checked again and an empty list yields failure.
        lock (days.SyncRoot)
        {
            return days.Count > 0 ? (true, days.Last()) : (false, DateTime.MinValue);
        }
            
        // A one-shot handler that detaches itself on the first change of any kind.
        void OnDaysChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            days.CollectionChanged -= OnDaysChanged;
            getDaysCompletion.TrySetResult(null);
        }
    }

    private async Task<(bool, DateTime)> GetLastRecord(DateTime lastDay, IRecordsSource recordsSource,
        CancellationToken cancellationToken)
    {
        RecordInterval lastRecord;
            
        try
        {
            // Requests the whole last day, from lastDay up to the same time on the following day.
            var records = await recordsSource
                .GetRecordsSnapshotAsync(new TimeRange(lastDay, lastDay.AddDays(1)), cancellationToken)
                .ConfigureAwait(false);

            lastRecord = records.LastOrDefault();
        }
        catch (Exception e)
        {
            _reporter.GetDayRecordsError(e);

            return (false, DateTime.MinValue);
        }

        // A last record equal to RecordInterval.Empty counts as no record.
        if (lastRecord.Equals(RecordInterval.Empty))
        {
            return (false, DateTime.MinValue);
        }

        return (true, lastRecord.End);
    }
}
