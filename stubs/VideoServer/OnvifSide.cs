// Stand-in for the video server: its ONVIF side, which passes a client's requests on to the
// cameras and finds cameras by WS-Discovery.
// - ONVIF tunnel packets (binary command 18, answered as packet type 40), layout 1: version,
//   seqno, camno (int32 each), the camera's address as 16 bytes of zero-padded ASCII, port
//   (uint16), timeout in seconds (int16), data size (int32), the data; layout 2 (any version but
//   1) has the held socket's id (int32) before the data. The data goes to the camera over TCP, on
//   loopback addresses only, and the camera's whole answer comes back in a packet of the same
//   layout and seqno (no data when the camera can't be reached). Connections are not held open
//   between requests (the held socket's id in an answer is 0).
// - A packet for the broadcast address is a WS-Discovery probe: the stand-in sends it by UDP to
//   its discovery endpoint (a loopback address it is set to, never a broadcast) and hands on
//   each answer within the timeout in a packet of its own.
// - ONVIFSETUP "Discovery" probes that endpoint itself and keeps each camera that answers, with
//   its hardware address read through ONVIF (GetNetworkInterfaces, with the server's
//   onvifcamlogin/onvifcampassword); "Clear" forgets them; GETJSON "onvifDiscovery" lists them.
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Xml.Linq;

namespace VideoServer;

public sealed class OnvifSide
{
    private static readonly XNamespace Soap = "http://www.w3.org/2003/05/soap-envelope";
    private static readonly XNamespace Addressing = "http://schemas.xmlsoap.org/ws/2004/08/addressing";
    private static readonly XNamespace Discovery = "http://schemas.xmlsoap.org/ws/2005/04/discovery";
    private static readonly XNamespace Wsse = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
    private static readonly XNamespace Wsu = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
    private static readonly TimeSpan DefaultWait = TimeSpan.FromSeconds(12);

    private readonly ServerData _data;
    private readonly List<FoundCamera> _found = new();
    private IPEndPoint _discoveryEndpoint = new(IPAddress.Loopback, 3702);

    internal OnvifSide(ServerData data) => _data = data;

    /// <summary>
    /// Where WS-Discovery probes go: a loopback address.
    /// </summary>
    public IPEndPoint DiscoveryEndpoint
    {
        get => _discoveryEndpoint;
        set => _discoveryEndpoint = IPAddress.IsLoopback(value.Address) ? value : throw new ArgumentException("Not a loopback address.", nameof(value));
    }

    private sealed record FoundCamera(string Address, int Port, string Name, string HwAddr);

    internal async Task ForwardAsync(byte[] packet, Action<byte[]> answer)
    {
        var version = BitConverter.ToInt32(packet, 0);
        var headerSize = version == 1 ? 36 : 40;
        var address = Encoding.ASCII.GetString(packet, 12, 16).TrimEnd('\0');
        var port = BitConverter.ToUInt16(packet, 28);
        var timeout = BitConverter.ToInt16(packet, 30);
        var data = packet.AsSpan(headerSize, Math.Min(BitConverter.ToInt32(packet, 32), packet.Length - headerSize)).ToArray();
        var wait = timeout > 0 ? TimeSpan.FromSeconds(timeout) : DefaultWait;
        byte[] Reply(byte[] body) => Packets.Concat(packet[..32], BitConverter.GetBytes(body.Length), new byte[headerSize - 36], body);

        if (data.Length == 0)
            return;
        if (address == IPAddress.Broadcast.ToString())
        {
            await ProbeAsync(data, wait, received => answer(Reply(received)));
            return;
        }

        var reply = Array.Empty<byte>();
        if (IPAddress.TryParse(address, out var ip) && IPAddress.IsLoopback(ip))
        {
            try
            {
                using var cancellation = new CancellationTokenSource(wait);
                using var client = new TcpClient();
                await client.ConnectAsync(ip, port, cancellation.Token);
                var stream = client.GetStream();
                await stream.WriteAsync(data, cancellation.Token);
                using var received = new MemoryStream();
                await stream.CopyToAsync(received, cancellation.Token);
                reply = received.ToArray();
            }
            catch (Exception)
            {
                // The camera can't be reached or does not answer in time.
            }
        }

        answer(Reply(reply));
    }

    /// <summary>
    /// Sends the probe to the discovery endpoint and hands on each answer that comes within the
    /// wait.
    /// </summary>
    private async Task ProbeAsync(byte[] probe, TimeSpan wait, Action<byte[]> onAnswer)
    {
        using var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        using var cancellation = new CancellationTokenSource(wait);
        try
        {
            await udp.SendAsync(probe, DiscoveryEndpoint, cancellation.Token);
            while (true)
                onAnswer((await udp.ReceiveAsync(cancellation.Token)).Buffer);
        }
        catch (Exception)
        {
            // The wait is over.
        }
    }

    internal void Setup(string command)
    {
        switch (command.Split(' ')[0])
        {
            case "Discovery":
                var probe = new XElement(Soap + "Envelope",
                    new XElement(Soap + "Header", new XElement(Addressing + "MessageID", $"urn:uuid:{Guid.NewGuid()}")),
                    new XElement(Soap + "Body", new XElement(Discovery + "Probe", new XElement(Discovery + "Types",
                        new XAttribute(XNamespace.Xmlns + "dn", "http://www.onvif.org/ver10/network/wsdl"), "dn:NetworkVideoTransmitter"))));
                _ = ProbeAsync(Encoding.UTF8.GetBytes(probe.ToString()), TimeSpan.FromSeconds(3), answer => _ = AddAsync(answer));
                break;
            case "Clear":
                lock (_found)
                    _found.Clear();
                break;
        }
    }

    /// <summary>
    /// Keeps the camera of a probe match: the address and port of its first device service
    /// address, its name scope and its hardware address.
    /// </summary>
    private async Task AddAsync(byte[] answer)
    {
        try
        {
            var match = XDocument.Parse(Encoding.UTF8.GetString(answer)).Descendants(Discovery + "ProbeMatch").First();
            var service = new Uri(((string)match.Element(Discovery + "XAddrs")!).Split(' ', StringSplitOptions.RemoveEmptyEntries)[0]);
            const string namePrefix = "onvif://www.onvif.org/name/";
            var name = ((string?)match.Element(Discovery + "Scopes") ?? string.Empty).Split(' ')
                .FirstOrDefault(s => s.StartsWith(namePrefix, StringComparison.Ordinal))?[namePrefix.Length..] ?? string.Empty;
            var camera = new FoundCamera(service.Host, service.Port, name, await ReadHwAddressAsync(service));
            lock (_found)
            {
                _found.RemoveAll(c => c.Address == camera.Address && c.Port == camera.Port);
                _found.Add(camera);
            }
        }
        catch (Exception)
        {
            // Not a probe match.
        }
    }

    /// <summary>
    /// The hardware address of the camera's first network interface, or an empty one when the
    /// camera refuses the server's camera login.
    /// </summary>
    private async Task<string> ReadHwAddressAsync(Uri service)
    {
        var nonce = RandomNumberGenerator.GetBytes(16);
        var created = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture);
        var password = ServerData.Unquote(_data.Get("server.onvifcampassword"));
        var digest = SHA1.HashData(Packets.Concat(nonce, Encoding.UTF8.GetBytes(created), Encoding.UTF8.GetBytes(password)));
        var request = new XElement(Soap + "Envelope",
            new XElement(Soap + "Header", new XElement(Wsse + "Security", new XElement(Wsse + "UsernameToken",
                new XElement(Wsse + "Username", ServerData.Unquote(_data.Get("server.onvifcamlogin"))),
                new XElement(Wsse + "Password", Convert.ToBase64String(digest)),
                new XElement(Wsse + "Nonce", Convert.ToBase64String(nonce)),
                new XElement(Wsu + "Created", created)))),
            new XElement(Soap + "Body", new XElement((XNamespace)"http://www.onvif.org/ver10/device/wsdl" + "GetNetworkInterfaces")));
        try
        {
            using var http = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
            using var response = await http.PostAsync(service, new StringContent(request.ToString(), Encoding.UTF8, "application/soap+xml"));
            var answer = XDocument.Parse(await response.Content.ReadAsStringAsync());
            return answer.Descendants().FirstOrDefault(e => e.Name.LocalName == "HwAddress")?.Value ?? string.Empty;
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// The cameras found, as JSON: address, port, name, hardware address, whether another camera
    /// has the same one, the channel that already takes the camera (-1 for none) and an error code.
    /// </summary>
    internal string ListJson()
    {
        List<FoundCamera> found;
        lock (_found)
            found = _found.ToList();
        var channels = int.Parse(_data.Get("video.inputs") ?? "0", CultureInfo.InvariantCulture);
        int Channel(FoundCamera camera) => Enumerable.Range(0, channels).FirstOrDefault(i =>
            ServerData.Unquote(_data.Get($"video.input.[{i}].ip")) == camera.Address &&
            _data.Get($"video.input.[{i}].portOnvif") == camera.Port.ToString(CultureInfo.InvariantCulture), -1);
        return JsonSerializer.Serialize(new
        {
            onvifProbeMatches = found.Select(c => new
            {
                address = c.Address, port = c.Port, name = c.Name, hwaddr = c.HwAddr,
                hwconflict = c.HwAddr.Length > 0 && found.Count(o => o.HwAddr == c.HwAddr) > 1,
                camno_enabled = Channel(c), makestroubles = 0
            })
        });
    }
}
