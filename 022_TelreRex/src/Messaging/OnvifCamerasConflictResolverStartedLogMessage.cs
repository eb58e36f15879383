/*
 * Log record with no fields of its own, built only from the shared entry data.
 */
namespace TelreRex.Messaging
{
	public class OnvifCamerasConflictResolverStartedLogMessage : LogMessage
	{
		internal static OnvifCamerasConflictResolverStartedLogMessage Create(LogEntry logEntry) => Create<OnvifCamerasConflictResolverStartedLogMessage>(logEntry);
	}
}
