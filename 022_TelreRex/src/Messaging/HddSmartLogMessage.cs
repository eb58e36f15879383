/*
 * Mask-carrying Hdd log record whose factory only forwards the mask to HddLogMessage.
 */
namespace TelreRex.Messaging
{
	public class HddSmartLogMessage : HddLogMessage
	{
		internal static HddSmartLogMessage Create(LogEntry logEntry, int mask) => Create<HddSmartLogMessage>(logEntry, mask);
	}
}
