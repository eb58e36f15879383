namespace TelreRex.Client.SDK;

public class MountDiskLogMessage : DiskLogMessage;
