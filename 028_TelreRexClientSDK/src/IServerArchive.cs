/*
 * Archive access: a log-access flag, an interaction built from the backup-channel service and a
 * server provider with an export switch, and receivers for archived system and analytics events.
 */
namespace TelreRex.Client.SDK;

public interface IServerArchive : System.ComponentModel.INotifyPropertyChanged
{
    bool HasLogAccess { get; }
    IArchiveInteraction CreateSubscription(IBackupChannelService backupChannelService, IServerProvider serverProvider, bool isExport);
    IArchiveEventsReceiver<LogMessage> CreateSystemEventsReceiver();
    IArchiveEventsReceiver<AnalyticsEvent> CreateAnalyticsEventsReceiver();
}
