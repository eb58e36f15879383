namespace TelreRex.Client.SDK;

public class UnmountDiskLogMessage : DiskLogMessage;
