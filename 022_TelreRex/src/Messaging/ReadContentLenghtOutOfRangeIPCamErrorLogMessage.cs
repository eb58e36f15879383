/*
 * IP camera error log record for an out-of-range content length; its factory only forwards the
 * channel, stream, address and port to the shared error factory.
 */
namespace TelreRex.Messaging
{
	public class ReadContentLenghtOutOfRangeIPCamErrorLogMessage : IPCamErrorLogMessage
	{
		internal static ReadContentLenghtOutOfRangeIPCamErrorLogMessage Create(LogEntry logEntry, int channelID, CamStream camStream, string ipAddress, int? port)
		=> Create<ReadContentLenghtOutOfRangeIPCamErrorLogMessage>(logEntry, channelID, camStream, ipAddress, port);
	}
}
