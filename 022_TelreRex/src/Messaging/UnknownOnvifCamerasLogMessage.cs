/*
 * Log record that holds raw command and argument strings, stored unparsed exactly as passed to the
 * factory.
 */
namespace TelreRex.Messaging
{
	public class UnknownOnvifCamerasLogMessage : LogMessage
	{
		public string Command
		{
			get;
			private set;
		}

		public string Arguments
		{
			get;
			private set;
		}

		internal static UnknownOnvifCamerasLogMessage Create(LogEntry logEntry, string cmd, string args)
		{
			var result = Create<UnknownOnvifCamerasLogMessage>(logEntry);
			result.Command = cmd;
			result.Arguments = args;

			return result;
		}
	}
}
