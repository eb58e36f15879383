/*
 * Settings change log record with no fields of its own, built only from the entry data.
 */
namespace TelreRex.Messaging
{
	public class ServerTimezonesSettingsChangedLogMessage : LogMessage
	{
		internal static ServerTimezonesSettingsChangedLogMessage Create(LogEntry logEntry) => Create<ServerTimezonesSettingsChangedLogMessage>(logEntry);
	}
}
