/*
 * Two fixed connection reports: RTSP connect success, or an error marked permanent.
 */
using TelreRex.Client.SDK;

namespace TelreRex.UnifiedVideoServer.Rtsp;

public class SuccessRtspConnectReport : IConnectionReport
{
	public bool IsSuccess => true;

	public bool IsErrorPermanent => false;
}

public class ErrorRtspConnectReport : IConnectionReport
{
	public bool IsSuccess => false;

	public bool IsErrorPermanent => true;
}
