namespace TelreRex.Client.SDK;

public class ReadContentLenghtOutOfRangeIPCamErrorLogMessage : IPCamErrorLogMessage;
