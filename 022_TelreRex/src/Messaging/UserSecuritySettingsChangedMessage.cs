/*
 * User settings log record whose factory only forwards the user name to the base.
 */
namespace TelreRex.Messaging
{
	public class UserSecuritySettingsChangedMessage : UserSettingsLogMessage
	{
		internal static UserSecuritySettingsChangedMessage Create(LogEntry logEntry, string userName) => Create<UserSecuritySettingsChangedMessage>(logEntry, userName);
	}
}
