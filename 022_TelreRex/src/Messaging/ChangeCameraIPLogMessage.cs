/*
 * Log record of a camera address change that holds the source address and port, the destination
 * address and a prefix, all set by the factory after the base copies the entry.
 */
namespace TelreRex.Messaging
{
	public class ChangeCameraIPLogMessage : LogMessage
	{
		public string SourceIp
		{
			get;
			private set;
		}

		public int Port
		{
			get;
			private set;
		}

		public string DestIp
		{
			get;
			private set;
		}

		public int Prefix
		{
			get;
			private set;
		}

		internal static LogMessage Create(LogEntry logEntry, string sourceIp, int port, string destIp, int prefix)
		{
			var result = Create<ChangeCameraIPLogMessage>(logEntry);
			result.SourceIp = sourceIp;
			result.Port = port;
			result.DestIp = destIp;
			result.Prefix = prefix;

			return result;
		}
	}
}
