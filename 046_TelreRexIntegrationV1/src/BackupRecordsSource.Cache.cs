using TelreRex.Enterprise.Domain.Shared;

namespace TelreRex.IntegrationV1;

/// <summary>
/// What the history cache tells of this source's server and channels: its days are read again.
/// </summary>
public abstract partial class BackupRecordsSource
{
	private void HistoryCacheOnDaysChanged(VideoServerId serverId, IReadOnlyList<int> channels)
	{
		if (Concerns(serverId, channels))
			UpdateDays();
	}

	private void HistoryCacheOnRecordsChanged(VideoServerId serverId, IReadOnlyList<int> channels, TimeRange range)
	{
		if (Concerns(serverId, channels))
			UpdateDays();
	}

	private bool Concerns(VideoServerId serverId, IReadOnlyList<int> channels) =>
		ServerId.Equals(serverId) && channels.Intersect(Channels).Any();
}
