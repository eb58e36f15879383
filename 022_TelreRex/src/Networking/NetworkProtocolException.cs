namespace TelreRex.Networking;

/// <summary>
/// The peer broke the framing: a wrong marker, or a body longer than the protocol allows.
/// </summary>
public class NetworkProtocolException : Exception
{
    public NetworkProtocolException(string message)
        : base(message)
    {
    }

    public NetworkProtocolException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}
