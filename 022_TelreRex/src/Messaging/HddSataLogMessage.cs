/*
 * Mask-carrying Hdd log record whose factory only forwards the mask to HddLogMessage.
 */
namespace TelreRex.Messaging
{
	public class HddSataLogMessage : HddLogMessage
	{
		internal static HddSataLogMessage Create(LogEntry logEntry, int mask) => Create<HddSataLogMessage>(logEntry, mask);
	}
}
