namespace TelreRex.Client.SDK;

public class FindBoundaryNotFoundIPCamErrorLogMessage : IPCamErrorLogMessage;
