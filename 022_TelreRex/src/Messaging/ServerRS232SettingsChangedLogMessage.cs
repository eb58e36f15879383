/*
 * Settings change log record with no fields of its own, built from the entry data.
 */
namespace TelreRex.Messaging
{
	public class ServerRS232SettingsChangedLogMessage : LogMessage
	{
		internal static ServerRS232SettingsChangedLogMessage Create(LogEntry logEntry) => Create<ServerRS232SettingsChangedLogMessage>(logEntry);
	}
}
