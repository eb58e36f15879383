namespace TelreRex.Client.SDK;

public class SocketCreationIPCamErrorLogMessage : IPCamErrorLogMessage;
