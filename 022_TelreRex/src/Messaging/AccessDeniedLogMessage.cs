/*
 * Builds a log record of a refused access: the base Create copies the shared entry data, then the
 * host, optional port and user name are stored as given.
 */
namespace TelreRex.Messaging
{
	public class AccessDeniedLogMessage : LogMessage
	{
		public string Host
		{
			get;
			private set;
		}

		public int? Port
		{
			get;
			private set;
		}

		public string UserName
		{
			get;
			private set;
		}

		internal static AccessDeniedLogMessage Create(LogEntry logEntry, string host, int? port, string userName)
		{
			var result = Create<AccessDeniedLogMessage>(logEntry);
			result.Host = host;
			result.Port = port;
			result.UserName = userName;

			return result;
		}
	}
}
