/*
 * Settings log record with no fields of its own, built only from the entry data.
 */
namespace TelreRex.Messaging
{
	public class UnknownUserSettingsChangedMessage : LogMessage
	{
		internal static UnknownUserSettingsChangedMessage Create(LogEntry logEntry) => Create<UnknownUserSettingsChangedMessage>(logEntry);
	}
}
