/*
 * Base for user settings log records: the protected factory fills the entry fields and then stores
 * the user name.
 */
namespace TelreRex.Messaging
{
	public abstract class UserSettingsLogMessage : LogMessage
	{
		public string UserName { get; private set; }
		
		private protected static T Create<T>(LogEntry logEntry, string userName)
			where T : UserSettingsLogMessage, new()
		{
			var result = Create<T>(logEntry);
			result.UserName = userName;

			return result;
		}
	}
}
