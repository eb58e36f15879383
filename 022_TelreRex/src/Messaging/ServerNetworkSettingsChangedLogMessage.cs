/*
 * Settings change log record with no fields of its own, built from the entry data.
 */
namespace TelreRex.Messaging
{
	public class ServerNetworkSettingsChangedLogMessage : LogMessage
	{
		internal static ServerNetworkSettingsChangedLogMessage Create(LogEntry logEntry) => Create<ServerNetworkSettingsChangedLogMessage>(logEntry);
	}
}
