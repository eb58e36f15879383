namespace TelreRex.Client.SDK;

public class HeaderOverflowIPCamErrorLogMessage : IPCamErrorLogMessage;
