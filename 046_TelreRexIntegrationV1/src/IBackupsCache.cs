/*
 * Gets an internal archive interaction for a channel's backup server asynchronously, or null.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Client.SDK;
using TelreRex.Enterprise.Domain.Shared;

namespace TelreRex.IntegrationV1;

internal interface IBackupsCache : IDisposable
{
	/// <summary>
	/// Takes audio, export and connection options along with paragon.
	/// </summary>
	ValueTask<IArchiveInteractionInternal?> TryGetOrActivateBackupServerAsync(ChannelId<VideoServerId> channelId, bool isAudioEnabled, ArchiveConnectionInfo connectionInfo, IArchiveInteraction paragon, bool isExport, CancellationToken cancellationToken);
}
