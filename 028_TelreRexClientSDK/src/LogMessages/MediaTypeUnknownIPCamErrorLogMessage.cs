namespace TelreRex.Client.SDK;

public class MediaTypeUnknownIPCamErrorLogMessage : IPCamErrorLogMessage;
