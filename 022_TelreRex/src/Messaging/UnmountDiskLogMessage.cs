/*
 * Disk log record whose factory only passes the disk index to DiskLogMessage.
 */
namespace TelreRex.Messaging
{
	public class UnmountDiskLogMessage : DiskLogMessage
	{
		internal static UnmountDiskLogMessage Create(LogEntry logEntry, int diskIndex) => Create<UnmountDiskLogMessage>(logEntry, diskIndex);
	}
}
