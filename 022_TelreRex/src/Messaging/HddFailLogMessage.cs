/*
 * Hdd log record that holds only a model string, which the model-aware base factory sets.
 */
namespace TelreRex.Messaging
{
	public class HddFailLogMessage : HddWithModelLogMessage
	{
		internal static HddFailLogMessage Create(LogEntry logEntry, string model) => Create<HddFailLogMessage>(logEntry, model);
	}
}
