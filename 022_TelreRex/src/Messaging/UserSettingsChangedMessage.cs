/*
 * User settings log record whose factory only forwards the user name to the base.
 */
namespace TelreRex.Messaging
{
	public class UserSettingsChangedMessage : UserSettingsLogMessage
	{
		internal static UserSettingsChangedMessage Create(LogEntry logEntry, string userName) => Create<UserSettingsChangedMessage>(logEntry, userName);
	}
}
