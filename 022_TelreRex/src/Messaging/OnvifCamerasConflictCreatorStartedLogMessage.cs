/*
 * Log record with no fields of its own, built only from the shared entry data.
 */
namespace TelreRex.Messaging
{
	public class OnvifCamerasConflictCreatorStartedLogMessage : LogMessage
	{
		internal static OnvifCamerasConflictCreatorStartedLogMessage Create(LogEntry logEntry) => Create<OnvifCamerasConflictCreatorStartedLogMessage>(logEntry);
	}
}
