/*
 * Removes servers from the provider when the enterprise client service reports that a video or
 * analytics server was removed. Each handler looks the server up by its id and removes it by
 * marker, ignoring ids the provider doesn't know. Dispose detaches both handlers, and until then
 * the service holds a reference to this watcher.
 */
using System;
using TelreRex.Client.SDK;
using TelreRex.Enterprise.Domain.Shared;

namespace TelreRex.Client.Models
{
	public class EnterpriseWatcherForRemovedServers: IDisposable
	{
		private IServerProvider ServerProvider { get; }
		private IEnterpriseClientService EnterpriseClientService { get; }

		public EnterpriseWatcherForRemovedServers(IServerProvider serverProvider, IEnterpriseClientService enterpriseClientService)
		{
			ServerProvider = serverProvider ?? throw new ArgumentNullException(nameof(serverProvider));
			EnterpriseClientService = enterpriseClientService ?? throw new ArgumentNullException(nameof(enterpriseClientService));

			EnterpriseClientService.VideoServerRemoved += EnterpriseClientServiceOnVideoServerRemoved;
			EnterpriseClientService.AnalyticsServerRemoved += EnterpriseClientServiceOnAnalyticsServerRemoved;
		}

		public void Dispose()
		{
			EnterpriseClientService.VideoServerRemoved -= EnterpriseClientServiceOnVideoServerRemoved;
			EnterpriseClientService.AnalyticsServerRemoved -= EnterpriseClientServiceOnAnalyticsServerRemoved;
		}

		private void EnterpriseClientServiceOnVideoServerRemoved(IEnterpriseClientService sender, VideoServerId serverId)
		{
			// TryFindServer is called with a VideoServerId here and with an AnalyticsServerId
			// below, so each kind of removal resolves through its own overload.
			var server = ServerProvider.TryFindServer(serverId);
			if (server != null)
			{
				ServerProvider.RemoveServer(server.Marker);
			}
		}

		private void EnterpriseClientServiceOnAnalyticsServerRemoved(IEnterpriseClientService sender, AnalyticsServerId serverId)
		{
			var server = ServerProvider.TryFindServer(serverId);
			if (server != null)
			{
				ServerProvider.RemoveServer(server.Marker);
			}
		}
	}
}
