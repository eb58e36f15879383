/*
 * Settings change log record with no fields of its own, built from the entry data.
 */
namespace TelreRex.Messaging
{
	public class ServerAccessSettingsChangedLogMessage : LogMessage
	{
		internal static ServerAccessSettingsChangedLogMessage Create(LogEntry logEntry) => Create<ServerAccessSettingsChangedLogMessage>(logEntry);
	}
}
