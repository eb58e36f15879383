/*
 * Base for disk log records: the protected factory fills the shared entry fields and then stores
 * the disk index for subclasses.
 */
namespace TelreRex.Messaging
{
	public abstract class DiskLogMessage : LogMessage
	{
		public int DiskIndex
		{
			get;
			private set;
		}

		private protected static T Create<T>(LogEntry logEntry, int diskIndex) where T : DiskLogMessage, new()
		{
			var result = Create<T>(logEntry);
			result.DiskIndex = diskIndex;
			return result;
		}
	}
}
