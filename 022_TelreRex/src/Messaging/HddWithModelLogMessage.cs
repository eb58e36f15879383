/*
 * Base for Hdd log records that carry a model string: the protected factory copies the entry
 * fields and then stores the model as given.
 */
namespace TelreRex.Messaging
{
	public class HddWithModelLogMessage : LogMessage
	{ 
		public string Model
		{
			get;
			private set;
		}

		private protected static T Create<T>(LogEntry logEntry, string model) where T : HddWithModelLogMessage, new()
		{
			var result = Create<T>(logEntry);
			result.Model = model;
			return result;
		}
	}
}
