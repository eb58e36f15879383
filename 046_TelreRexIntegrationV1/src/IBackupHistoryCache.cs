/*
 * Reads a server's backup history for a set of channel indices. Records can be fetched from a
 * position and direction or over a range, and recorded days as dates. The asynchronous getters
 * have Try… counterparts that return a stored snapshot synchronously and report through their bool
 * whether one exists.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Client.SDK;
using TelreRex.Enterprise.Domain.Shared;

namespace TelreRex.IntegrationV1;

public interface IBackupHistoryCache
{
	/// <summary>
	/// Both events carry the server and the channel indices affected, and RecordsChanged also
	/// carries the time range.
	/// </summary>
	event Action<VideoServerId, IReadOnlyList<int>> DaysChanged;
	event Action<VideoServerId, IReadOnlyList<int>, TimeRange> RecordsChanged;

	ValueTask<IReadOnlyList<ChannelReservingRecord>> GetBackupHistoryAsync(VideoServerId serverId, IEnumerable<int> channelsIndices, DateTime position, bool isForward, ErrorsContainer errors, CancellationToken cancellationToken);
	ValueTask<IReadOnlyList<ChannelReservingRecord>> GetBackupHistoryAsync(VideoServerId serverId, IEnumerable<int> channelsIndices, TimeRange range, ErrorsContainer errors, CancellationToken cancellationToken);
	bool TryGetRecordsSnapshot(VideoServerId serverId, IReadOnlyList<int> channelsIndices, TimeRange range, ErrorsContainer errorsContainer, out IReadOnlyList<ChannelReservingRecord> records);

	ValueTask<IReadOnlyCollection<DateTime>> GetBackupHistoryDaysAsync(VideoServerId serverId, IEnumerable<int> channelsIndices, CancellationToken cancellationToken);
	bool TryGetDaysListSnapshot(VideoServerId serverId, IReadOnlyList<int> channelsIndices, out IReadOnlyList<DateTime> days);
}
