/*
 * Log record of a failed camera connection whose factory only forwards the channel, stream,
 * address and port to the shared IP camera error factory.
 */
namespace TelreRex.Messaging
{
	public class ConnectionFailedIPCamErrorLogMessage : IPCamErrorLogMessage
	{
		internal static ConnectionFailedIPCamErrorLogMessage Create(LogEntry logEntry, int channelID, CamStream camStream, string ipAddress, int? port)
		=> Create<ConnectionFailedIPCamErrorLogMessage>(logEntry, channelID, camStream, ipAddress, port);
	}
}
