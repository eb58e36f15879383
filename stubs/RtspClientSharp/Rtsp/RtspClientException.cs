// Stand-in for RtspClientSharp's RtspClientException: the server refused a request or broke the protocol.
namespace RtspClientSharp.Rtsp;

public class RtspClientException : Exception
{
    public RtspClientException(string message, Exception? inner = null) : base(message, inner)
    {
    }
}
