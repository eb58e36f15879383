/*
 * IP camera error log record whose factory only forwards the channel, stream, address and port to
 * the shared error factory.
 */
namespace TelreRex.Messaging
{
	public class MediaTypeUnknownIPCamErrorLogMessage : IPCamErrorLogMessage
	{
		internal static MediaTypeUnknownIPCamErrorLogMessage Create(LogEntry logEntry, int channelID, CamStream camStream, string ipAddress, int? port)
		=> Create<MediaTypeUnknownIPCamErrorLogMessage>(logEntry, channelID, camStream, ipAddress, port);
	}
}
