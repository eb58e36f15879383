/*
 * Abstract base for user action log records; its protected constructor lets only subclasses create
 * instances.
 */
namespace TelreRex.Messaging
{
	public abstract class UserActionMessage : LogMessage
	{
		protected UserActionMessage()
		{
		}
	}
}
