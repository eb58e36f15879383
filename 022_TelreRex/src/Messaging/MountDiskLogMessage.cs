/*
 * Disk log record whose factory only passes the disk index to DiskLogMessage.
 */
namespace TelreRex.Messaging
{
	public class MountDiskLogMessage : DiskLogMessage
	{
		internal static MountDiskLogMessage Create(LogEntry logEntry, int diskIndex) => Create<MountDiskLogMessage>(logEntry, diskIndex);
	}
}
