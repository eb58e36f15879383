// Stand-in for the video server that TelreRex (022) talks to. It is not the server (which
// commands cameras): it speaks the control protocol on 127.0.0.1, keeps its settings in memory,
// checks the login, sends the frames and log lines of its data file and the analytics events it is
// told to raise, answers archive days and plays the archive, passes ONVIF requests on to cameras
// on loopback (OnvifSide.cs), and answers discovery on a UDP port of 127.0.0.1.
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace VideoServer;

public sealed class VideoServerStandIn : IDisposable
{
    private readonly TcpListener _listener;
    private readonly UdpClient _discovery;
    private readonly CancellationTokenSource _lifetime = new();
    private readonly List<Session> _sessions = new();

    /// <param name="protocolVersion">What HELLO answers: 0 makes an old server, which takes the
    /// password in plain text and sends realtime media on sessions of their own.</param>
    public VideoServerStandIn(string dataFile, int port = 0, int discoveryPort = 0, int protocolVersion = 1)
    {
        Data = ServerData.Load(dataFile);
        ProtocolVersion = protocolVersion;
        _listener = new TcpListener(IPAddress.Loopback, port);
        _discovery = new UdpClient(new IPEndPoint(IPAddress.Loopback, discoveryPort));
        Onvif = new OnvifSide(Data);
    }

    public ServerData Data { get; }

    /// <summary>
    /// The ONVIF tunnel and camera discovery; its DiscoveryEndpoint is where probes go.
    /// </summary>
    public OnvifSide Onvif { get; }

    public int ProtocolVersion { get; }

    public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

    public int DiscoveryPort => ((IPEndPoint)_discovery.Client.LocalEndPoint!).Port;

    /// <summary>
    /// The last licence that a client uploaded.
    /// </summary>
    public string? Licence { get; internal set; }

    public int RebootCount { get; internal set; }

    public void Start()
    {
        _listener.Start();
        _ = Task.Run(AcceptLoopAsync);
        _ = Task.Run(DiscoveryLoopAsync);
    }

    /// <summary>
    /// Closes every client connection, as a server that goes away does.
    /// </summary>
    public void DropConnections()
    {
        foreach (var session in Sessions())
            session.Dispose();
    }

    /// <summary>
    /// Sends every logged-in client a raw packet header, as a faulty server could.
    /// </summary>
    public void SendRawHeader(int type, int length)
    {
        foreach (var session in Sessions())
            session.SendRaw(Packets.Header(type, length));
    }

    /// <summary>
    /// Raises an analytics event of the channel at the clients that subscribed to its events.
    /// </summary>
    public void RaiseAnalyticsEvent(int channel, byte eventType, string description)
    {
        foreach (var session in Sessions())
            session.SendAnalyticsEvent(channel, eventType, description);
    }

    internal IReadOnlyList<Session> Sessions()
    {
        lock (_sessions)
            return _sessions.Where(s => s.IsLoggedIn).ToList();
    }

    internal void Remove(Session session)
    {
        lock (_sessions)
            _sessions.Remove(session);
    }

    private async Task AcceptLoopAsync()
    {
        while (!_lifetime.IsCancellationRequested)
        {
            TcpClient client;
            try
            {
                client = await _listener.AcceptTcpClientAsync(_lifetime.Token);
            }
            catch (Exception)
            {
                return;
            }

            var session = new Session(this, client);
            lock (_sessions)
                _sessions.Add(session);
            _ = Task.Run(session.RunAsync);
        }
    }

    /// <summary>
    /// Answers a HELLO datagram with the server's identity: host, identity number, control port
    /// and title.
    /// </summary>
    private async Task DiscoveryLoopAsync()
    {
        while (!_lifetime.IsCancellationRequested)
        {
            UdpReceiveResult request;
            try
            {
                request = await _discovery.ReceiveAsync(_lifetime.Token);
            }
            catch (Exception)
            {
                return;
            }

            var buffer = request.Buffer;
            if (buffer.Length <= Packets.HeaderSize || !Packets.HasMarker(buffer) || buffer[Packets.HeaderSize] != Packets.Hello)
                continue;
            var text = $"host=127.0.0.1 inn={ServerData.Unquote(Data.Get("server.inn"))} port={Port} " +
                       $"title=\"{ServerData.Unquote(Data.Get("server.title1251"))}\"";
            var body = Packets.Text.GetBytes(text);
            await _discovery.SendAsync(Packets.Concat(Packets.Header(Packets.Reply, body.Length), body), request.RemoteEndPoint);
        }
    }

    public void Dispose()
    {
        _lifetime.Cancel();
        _listener.Stop();
        _discovery.Dispose();
        DropConnections();
    }
}
