/*
 * Settings change log record with no fields of its own, built from the entry data.
 */
namespace TelreRex.Messaging
{
	public class ServerSomeSettingsChangedLogMessage : LogMessage
	{
		internal static ServerSomeSettingsChangedLogMessage Create(LogEntry logEntry) => Create<ServerSomeSettingsChangedLogMessage>(logEntry);
	}
}
