/*
 * Builds SyncPlayService instances that all share the same backup channel service and server
 * provider. The parameterless Create supplies a last-record initial position strategy built with
 * the event log.
 */
using TelreRex.Client.SDK;
using System;

namespace TelreRex.Client.Models
{
    public class SyncPlayServiceFactory : ISyncPlayServiceFactory
    {
        public SyncPlayServiceFactory(IAppEventsLog appEventsLog, IBackupChannelService backupChannelService, IServerProvider serverProvider)
		{
			AppEventsLog = appEventsLog?? throw new ArgumentNullException(nameof(appEventsLog));
			// Only the event log is required. The other two arguments are passed on as given, null
			// included.
			BackupChannelService = backupChannelService;
			ServerProvider = serverProvider;
		}

		public ISyncPlayService Create()
		{
			return new SyncPlayService(new SetPlayerOnLastRecordStrategy(AppEventsLog), BackupChannelService, ServerProvider);
		}

		public ISyncPlayService Create(IPlayerInitialPositionStrategy playerInitialPositionStrategy)
		{
			return new SyncPlayService(playerInitialPositionStrategy, BackupChannelService, ServerProvider);
		}

		private IAppEventsLog AppEventsLog { get; }

		private IBackupChannelService BackupChannelService { get; }

		private IServerProvider ServerProvider { get; }
    }
}
