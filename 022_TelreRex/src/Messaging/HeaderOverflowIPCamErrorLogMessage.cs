/*
 * IP camera error log record whose factory only forwards the channel, stream, address and port to
 * the shared error factory.
 */
namespace TelreRex.Messaging
{
	public class HeaderOverflowIPCamErrorLogMessage : IPCamErrorLogMessage
	{
		internal static HeaderOverflowIPCamErrorLogMessage Create(LogEntry logEntry, int channelID, CamStream camStream, string ipAddress, int? port)
		=> Create<HeaderOverflowIPCamErrorLogMessage>(logEntry, channelID, camStream, ipAddress, port);
	}
}
