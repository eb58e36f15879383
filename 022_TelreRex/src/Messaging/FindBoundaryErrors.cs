/*
 * Two log records for IP camera boundary errors, one for an out-of-range boundary and one for a
 * boundary that was not found. Each factory only forwards the channel, stream, address and port to
 * the shared IP camera error factory.
 */
namespace TelreRex.Messaging
{
	public class FindBoundaryOutOfRangeIPCamErrorLogMessage : IPCamErrorLogMessage
	{
		internal static FindBoundaryOutOfRangeIPCamErrorLogMessage Create(LogEntry logEntry, int channelID, CamStream camStream, string ipAddress, int? port)
		=> Create<FindBoundaryOutOfRangeIPCamErrorLogMessage>(logEntry, channelID, camStream, ipAddress, port);
	}

	public class FindBoundaryNotFoundIPCamErrorLogMessage : IPCamErrorLogMessage
	{
		internal static FindBoundaryNotFoundIPCamErrorLogMessage Create(LogEntry logEntry, int channelID, CamStream camStream, string ipAddress, int? port)
		=> Create<FindBoundaryNotFoundIPCamErrorLogMessage>(logEntry, channelID, camStream, ipAddress, port);
	}
}
