namespace TelreRex.Client.SDK;

public class ConnectionFailedIPCamErrorLogMessage : IPCamErrorLogMessage;
