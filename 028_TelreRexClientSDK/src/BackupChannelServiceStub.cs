/*
 * Implements IBackupChannelService as an inactive service whose queries all complete at once with
 * a null result.
 */
using TelreRex.Enterprise.Domain.Shared;

namespace TelreRex.Client.SDK;

/// <summary>
/// drop-in stub to compile/not changing behaviour
/// </summary>
public class BackupChannelServiceStub : IBackupChannelService
{
    /// <summary>
    /// Always false, marking the service as inactive.
    /// </summary>
    public bool IsActive => false;

    /// <summary>
    /// Ignores every argument, including the reporter and the cancellation token, and returns an
    /// already completed task whose result is null rather than an empty list.
    /// </summary>
    public Task<IReadOnlyList<DaysOfChannelHistory>> GetBackupHistoryDaysAsync(VideoServerId serverId, IReadOnlyList<uint> channelsIndices, IBackupChannelServiceReporter? reporter, CancellationToken cancellationToken)
    {
        return Task.FromResult((IReadOnlyList<DaysOfChannelHistory>)null);
    }

    /// <summary>
    /// Both TryGetBackupHistoryAsync overloads, by range and by single time, likewise return a
    /// completed task holding null rather than an empty set.
    /// </summary>
    public Task<SortedSet<ChannelReservingRecord>> TryGetBackupHistoryAsync(VideoServerId serverId, IReadOnlyList<uint> channelsIndices, TimeRange range, IBackupChannelServiceReporter? reporter, CancellationToken cancellationToken)
    {
        return Task.FromResult((SortedSet<ChannelReservingRecord>)null);
    }

    public Task<SortedSet<ChannelReservingRecord>> TryGetBackupHistoryAsync(VideoServerId serverId, IReadOnlyList<uint> channelsIndices, DateTime time, IBackupChannelServiceReporter? reporter, CancellationToken cancellationToken)
    {
        return Task.FromResult((SortedSet<ChannelReservingRecord>)null);
    }
}
