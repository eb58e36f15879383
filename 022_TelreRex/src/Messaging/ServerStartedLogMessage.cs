/*
 * Log record with no extra fields, built only from the shared entry data.
 */
namespace TelreRex.Messaging
{
	public class ServerStartedLogMessage : LogMessage
	{
		internal static ServerStartedLogMessage Create(LogEntry logEntry) => Create<ServerStartedLogMessage>(logEntry);
	}
}
