/*
 * Serves recording intervals for one channel, or as a summary with no channel, at a chosen
 * detalization. Each query has a Try...Snapshot form, whose bool tells whether records were given,
 * and an async form with cancellation. UpdateAsync refreshes the records, and the two events
 * report changes.
 */
using System;
using JetBrains.Annotations;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Enterprise.Domain.Shared;
using System.Collections.Specialized;

namespace TelreRex.Archive
{
	public interface IArchiveRecords
	{
		/// <summary>
		/// Carries the time range whose records changed.
		/// </summary>
		event EventHandler<TimeRange> RecordsChanged;

		event NotifyCollectionChangedEventHandler DaysChanged;

		bool TryGetRecordsSnapshot(int channelID, TimeRange range, RecordsDetalization detalization, out IReadOnlyList<RecordingInterval> records);

		[NotNull]
		Task<IReadOnlyList<RecordingInterval>> GetRecordsAsync(int channelID, TimeRange range, RecordsDetalization detalization, CancellationToken cancellationToken);

		bool TryGetSummarySnapshot(TimeRange range, RecordsDetalization detalization, out IReadOnlyList<RecordingInterval> records);

		[NotNull]
		Task<IReadOnlyList<RecordingInterval>> GetSummaryAsync(TimeRange range, RecordsDetalization detalization, CancellationToken cancellationToken);

		[NotNull]
		Task UpdateAsync(CancellationToken cancellationToken);
	}
}
