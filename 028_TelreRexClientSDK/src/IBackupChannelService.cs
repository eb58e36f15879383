using TelreRex.Enterprise.Domain.Shared;

namespace TelreRex.Client.SDK;

public interface IBackupChannelService
{
    bool IsActive { get; }
    /// <summary>
    /// The two overloads differ only in querying a time range or a single instant. Both return a
    /// sorted set.
    /// </summary>
    Task<SortedSet<ChannelReservingRecord>> TryGetBackupHistoryAsync(VideoServerId serverId, IReadOnlyList<uint> channelsIndices, TimeRange range, IBackupChannelServiceReporter reporter, CancellationToken cancellationToken);
    Task<SortedSet<ChannelReservingRecord>> TryGetBackupHistoryAsync(VideoServerId serverId, IReadOnlyList<uint> channelsIndices, DateTime time, IBackupChannelServiceReporter reporter, CancellationToken cancellationToken);
    Task<IReadOnlyList<DaysOfChannelHistory>> GetBackupHistoryDaysAsync(VideoServerId serverId, IReadOnlyList<uint> channelsIndices, IBackupChannelServiceReporter reporter, CancellationToken cancellationToken);
}

/// <summary>
/// Collects error messages from a backup query. A reporter is passed into every query.
/// </summary>
public interface IBackupChannelServiceReporter
{
    void AddError(string message);
}
