/*
 * Base for Hdd log records that carry an integer mask: the protected factory fills the entry
 * fields and then the mask.
 */
namespace TelreRex.Messaging
{
	public abstract class HddLogMessage : LogMessage
	{
		public int Mask
		{
			get;
			private set;
		}

		private protected static T Create<T>(LogEntry logEntry, int mask) where T : HddLogMessage, new()
		{
			var result = Create<T>(logEntry);
			result.Mask = mask;
			return result;
		}
	}
}
