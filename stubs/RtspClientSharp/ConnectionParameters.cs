// Stand-in for RtspClientSharp's ConnectionParameters: where to connect, the login and the time limits.
using System.Net;

namespace RtspClientSharp;

public class ConnectionParameters
{
    public ConnectionParameters(Uri connectionUri, NetworkCredential? credentials = null)
    {
        ConnectionUri = connectionUri ?? throw new ArgumentNullException(nameof(connectionUri));
        Credentials = credentials;
    }

    public Uri ConnectionUri { get; }

    public NetworkCredential? Credentials { get; }

    public TimeSpan ConnectTimeout { get; set; } = TimeSpan.FromSeconds(30);

    /// <summary>
    /// How long the stream may stay silent before receiving fails.
    /// </summary>
    public TimeSpan ReceiveTimeout { get; set; } = TimeSpan.FromSeconds(10);
}
