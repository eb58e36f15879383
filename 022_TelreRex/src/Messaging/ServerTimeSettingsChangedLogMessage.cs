/*
 * Log record of a time settings change with an optional time difference, which stays null when the
 * caller omits it.
 */
namespace TelreRex.Messaging
{
	public class ServerTimeSettingsChangedLogMessage : LogMessage
	{
		public int? TimeDifference
		{
			get;
			private set;
		}

		internal static ServerTimeSettingsChangedLogMessage Create(LogEntry logEntry, int? timeDifference = null)
		{
			var result = Create<ServerTimeSettingsChangedLogMessage>(logEntry);
			result.TimeDifference = timeDifference;

			return result;
		}
	}
}
