using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Exceptions;
using TelreRex.Enterprise.Domain.Shared;
using LogMessage = TelreRex.Client.SDK.LogMessage;

namespace TelreRex.IntegrationV1;

/// <summary>
/// The archive of a connected video server: playback subscriptions, which play the channels'
/// backups too while the backup service is active, and its recorded log.
/// </summary>
public sealed class DominationArchive : NotifyObject, IServerArchive
{
	private readonly DominationServer _server;

	public DominationArchive(DominationServer server)
	{
		_server = server ?? throw new ArgumentNullException(nameof(server));
	}

	public bool HasLogAccess => _server.HasArchiveLogAccess;

	/// <summary>
	/// The server's log rights may have changed.
	/// </summary>
	internal void AccessChanged() => OnPropertyChanged(nameof(HasLogAccess));

	public IArchiveInteraction CreateSubscription(IBackupChannelService backupChannelService, IServerProvider serverProvider, bool isExport)
	{
		VideoServerId.TryCreate(_server.Uuid, out var serverId);
		var interaction = new DominationArchiveInteraction(Impl.Archive.Subscribe(isExport), _server.Marker, serverId);
		if (!backupChannelService.IsActive)
			return interaction;
		return new DominationArchiveWithBackupInteraction(serverId, interaction, backupChannelService, serverProvider, isExport);
	}

	public IArchiveEventsReceiver<LogMessage> CreateSystemEventsReceiver() =>
		new SystemLogInteraction(Impl.Archive.Subscribe(false), new LogEntriesConverter(_server.Marker));

	public IArchiveEventsReceiver<AnalyticsEvent> CreateAnalyticsEventsReceiver() => new NoArchiveEventsReceiver<AnalyticsEvent>();

	private TelreRexServer Impl => _server.Impl ?? throw new ServerDisconnectedException(_server.Marker);
}
