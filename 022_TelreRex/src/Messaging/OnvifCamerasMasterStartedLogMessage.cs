/*
 * Log record with no extra fields, built only from the shared entry data.
 */
namespace TelreRex.Messaging
{
	public class OnvifCamerasMasterStartedLogMessage : LogMessage
	{
		internal static OnvifCamerasMasterStartedLogMessage Create(LogEntry logEntry) => Create<OnvifCamerasMasterStartedLogMessage>(logEntry);
	}
}
