/*
 * Log record that wraps another log message together with its own entry data, keeping the inner
 * message as passed.
 */
namespace TelreRex.Messaging
{
	public class TemporarySettingsLogMessage : LogMessage
	{
		public LogMessage LogMessage
		{
			get;
			private set;
		}

		internal static TemporarySettingsLogMessage Create(LogMessage logMessage, LogEntry logEntry)
		{
			var result = Create<TemporarySettingsLogMessage>(logEntry);
			result.LogMessage = logMessage;

			return result;
		}
	}
}
