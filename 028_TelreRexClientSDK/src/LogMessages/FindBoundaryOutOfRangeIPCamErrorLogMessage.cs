namespace TelreRex.Client.SDK;

public class FindBoundaryOutOfRangeIPCamErrorLogMessage : IPCamErrorLogMessage;
