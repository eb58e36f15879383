/*
 * Serves recording intervals for one archive by wrapping an IArchiveRecords and turning its
 * failures into entries in an ErrorsContainer rather than exceptions. Synchronous snapshot reads
 * can miss, and a missed detailed read is queued as a deferred request. Each async read or update
 * records its own kind of error on failure and clears it on success, so the container shows the
 * outcome of the latest call of each kind.
 */
using TelreRex.Archive;
using TelreRex.Client.SDK;
using TelreRex.Discovery;
using TelreRex.Enterprise.Domain.Shared;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
// IArchiveRecords takes 022's TelreRex.Archive.TimeRange, which this one converts to.
using TimeRange = TelreRex.Enterprise.Domain.Shared.TimeRange;

namespace TelreRex.IntegrationV1
{
    public class ServerRecordsSource : V1RecordsSourceBase
    {
        public ServerRecordsSource(IArchiveRecords recordsMap, Marker marker)
            : base(recordsMap, marker, new ErrorsContainer())
        {
            UpdateDays();
        }

        public async Task<RecordInterval?> GetLastRecordAsync(CancellationToken cancellationToken)
        {
            var lastDay = Days.LastOrDefault();
            // With no days, LastOrDefault yields DateTime.MinValue, so there is nothing to search.
            if (lastDay == DateTime.MinValue)
            {
                return null;
            }

            // The range spans the whole last day: for a day starting at 00:00:00, it ends at
            // 23:59:59 the same day.
            var lastRange = new TimeRange(lastDay, lastDay.AddDays(1).AddSeconds(-1));
            var records = await GetRecordsSnapshotAsync(lastRange, cancellationToken)
                .ConfigureAwait(false);
            // The final interval of the list is returned, or null when the day has none.
            return records.Count > 0
                ? records[^1]
                : null;
        }

        protected override bool TryGetRecordsSnapshot(TimeRange range, bool detailed, out IReadOnlyList<RecordInterval> records)
        {
            // Starting from an empty list keeps intervals assigned when the call throws.
            IReadOnlyList<RecordingInterval> intervals = Array.Empty<RecordingInterval>();
            var success = false;
            try
            {
                success = Records.TryGetSummarySnapshot(range, ToDetalization(detailed), out intervals);
            }
            catch (Exception e)
            {
                Errors.AddGetSummarySnapshotError(ExceptionsTranslator.Translate(e));
            }

            // success stays false both when the call returns false and when it throws. After a
            // throw, the TimeoutException below is added on top of the translated error.
            if (success)
            {
                Errors.ClearGetSummarySnapshotError();
                records = intervals.Select(CreateRecordInterval).ToList();
                return true;
            }
            
            // Only detailed requests are passed to AddDeferredRequest; a missed summary read just
            // returns an empty list.
            if (detailed)
            {
                AddDeferredRequest(range);
            }

            records = Array.Empty<RecordInterval>();
            Errors.AddGetSummarySnapshotError(new TimeoutException());
            return false;
        }

        protected override async Task<IReadOnlyList<RecordInterval>> GetRecordsAsync(TimeRange range, bool detailed, CancellationToken cancellationToken)
        {
            IReadOnlyList<RecordingInterval> intervals;
            try
            {
                intervals = await Records.GetSummaryAsync(range, ToDetalization(detailed), cancellationToken).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Errors.AddGetSummaryAsyncError(ExceptionsTranslator.Translate(e));
                return Array.Empty<RecordInterval>();
            }
            
            Errors.ClearGetSummaryAsyncError();
            return intervals.Select(CreateRecordInterval).ToList();
        }

        public async Task UpdateAsync(CancellationToken cancellationToken)
        {
            try
            {
                await Records.UpdateAsync(cancellationToken).ConfigureAwait(false);
                Errors.ClearUpdateAsyncError();
            }
            catch (Exception e)
            {
                Errors.AddUpdateAsyncError(ExceptionsTranslator.Translate(e));
            }
        }
    }
}
