/*
 * Log record with no extra fields, built only from the shared entry data.
 */
namespace TelreRex.Messaging
{
	public class RestartLogMessage : LogMessage
	{
		internal static RestartLogMessage Create(LogEntry logEntry) => Create<RestartLogMessage>(logEntry);
	}
}
