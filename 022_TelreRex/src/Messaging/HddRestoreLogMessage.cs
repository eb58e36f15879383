/*
 * Hdd log record that holds only a model string, which the model-aware base factory sets.
 */
namespace TelreRex.Messaging
{
	public class HddRestoreLogMessage : HddWithModelLogMessage
	{
		internal static HddRestoreLogMessage Create(LogEntry logEntry, string model) => Create<HddRestoreLogMessage>(logEntry, model);
	}
}
