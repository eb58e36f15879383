using JetBrains.Annotations;

namespace TelreRex.Discovery;

/// <summary>
/// A server that answered the discovery broadcast: its identity, address, control port and title.
/// </summary>
[PublicAPI]
public class DiscoveredServer
{
    public DiscoveredServer(string inn, string host, ushort port, [CanBeNull] string title, ushort? webPort)
    {
        INN = inn;
        Host = host;
        Port = port;
        Title = title;
        WebPort = webPort;
    }

    public string INN { get; }

    public string Host { get; }

    public ushort Port { get; }

    [CanBeNull]
    public string Title { get; }

    public ushort? WebPort { get; }
}
