namespace TelreRex.Client.SDK;

public class StorageFlushLogMessage : LogMessage;
