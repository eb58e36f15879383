/*
 * Log record with no extra fields, built only from the shared entry data.
 */
namespace TelreRex.Messaging
{
	public class ReadConfigurationLogMessage : LogMessage
	{
		internal static ReadConfigurationLogMessage Create(LogEntry logEntry) => Create<ReadConfigurationLogMessage>(logEntry);
	}
}
