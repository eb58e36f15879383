// Stand-in for an ONVIF IP camera: a device that can't be had. It answers the SOAP 1.2 operations
// of the device, media, PTZ and imaging services that TelreRex's ONVIF code calls, over HTTP on
// 127.0.0.1, and WS-Discovery probes on 127.0.0.1 by unicast replies, never by broadcast. It holds
// its settings, presets and tours in memory and checks the WS-Security password digest of every
// request but GetSystemDateAndTime, GetCapabilities and GetServices.
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace OnvifCamera;

public sealed class CameraServer : IDisposable
{
    public static readonly XNamespace S = "http://www.w3.org/2003/05/soap-envelope";
    public static readonly XNamespace Tt = "http://www.onvif.org/ver10/schema";
    public static readonly XNamespace Tds = "http://www.onvif.org/ver10/device/wsdl";
    public static readonly XNamespace Trt = "http://www.onvif.org/ver10/media/wsdl";
    public static readonly XNamespace Tptz = "http://www.onvif.org/ver20/ptz/wsdl";
    public static readonly XNamespace Timg = "http://www.onvif.org/ver20/imaging/wsdl";
    static readonly XNamespace Wsse = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
    static readonly XNamespace Wsa = "http://schemas.xmlsoap.org/ws/2004/08/addressing";
    static readonly XNamespace D = "http://schemas.xmlsoap.org/ws/2005/04/discovery";
    static readonly HashSet<string> Anonymous = ["GetSystemDateAndTime", "GetCapabilities", "GetServices"];

    readonly TcpListener _http;
    readonly UdpClient _discovery;
    readonly CancellationTokenSource _stop = new();
    readonly string _user, _password;
    readonly object _lock = new();
    readonly CameraState _state = new();

    public int HttpPort => ((IPEndPoint)_http.LocalEndpoint).Port;
    public int DiscoveryPort => ((IPEndPoint)_discovery.Client.LocalEndPoint!).Port;
    public string Name { get; set; } = "StandInCamera";
    /// <summary>Times the camera was asked to reboot.</summary>
    public int Reboots { get; private set; }

    /// <param name="httpPort">0 takes a free port.</param>
    public CameraServer(int httpPort, int discoveryPort, string user, string password)
    {
        _user = user;
        _password = password;
        _http = new TcpListener(IPAddress.Loopback, httpPort);
        _discovery = new UdpClient(new IPEndPoint(IPAddress.Loopback, discoveryPort));
    }

    public void Start()
    {
        _http.Start();
        _ = Task.Run(AcceptLoop);
        _ = Task.Run(DiscoveryLoop);
    }

    public void Dispose()
    {
        _stop.Cancel();
        _http.Stop();
        _discovery.Dispose();
    }

    async Task AcceptLoop()
    {
        while (!_stop.IsCancellationRequested)
        {
            TcpClient client;
            try { client = await _http.AcceptTcpClientAsync(_stop.Token); }
            catch (Exception) { return; }
            _ = Task.Run(() => Serve(client));
        }
    }

    async Task Serve(TcpClient client)
    {
        using (client)
        {
            var stream = client.GetStream();
            var (status, body) = await ReadRequestAndAnswer(stream);
            var bytes = Encoding.UTF8.GetBytes(body);
            var head = $"HTTP/1.1 {status}\r\nContent-Type: application/soap+xml; charset=utf-8\r\nContent-Length: {bytes.Length}\r\nConnection: close\r\n\r\n";
            await stream.WriteAsync(Encoding.ASCII.GetBytes(head));
            await stream.WriteAsync(bytes);
        }
    }

    async Task<(string, string)> ReadRequestAndAnswer(NetworkStream stream)
    {
        var buffer = new List<byte>();
        var chunk = new byte[4096];
        int headerEnd = -1, length = 0;
        while (true)
        {
            int read = await stream.ReadAsync(chunk);
            if (read == 0) break;
            buffer.AddRange(chunk.AsSpan(0, read).ToArray());
            if (headerEnd < 0)
            {
                var text = Encoding.ASCII.GetString(buffer.ToArray());
                headerEnd = text.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (headerEnd >= 0)
                {
                    var line = text[..headerEnd].Split("\r\n").FirstOrDefault(h => h.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase));
                    length = line == null ? 0 : int.Parse(line.Split(':')[1].Trim());
                }
            }
            if (headerEnd >= 0 && buffer.Count >= headerEnd + 4 + length) break;
        }
        if (headerEnd < 0) return ("400 Bad Request", "");
        var request = XDocument.Parse(Encoding.UTF8.GetString(buffer.ToArray(), headerEnd + 4, length));
        var operation = request.Root!.Element(S + "Body")!.Elements().First();
        if (!Anonymous.Contains(operation.Name.LocalName) && !Authorized(request.Root.Element(S + "Header")))
            return ("400 Bad Request", Envelope(Fault("env:Sender", "ter:NotAuthorized", "Sender not authorized")));
        lock (_lock)
        {
            var answer = Answer(operation);
            return answer == null
                ? ("400 Bad Request", Envelope(Fault("env:Receiver", "ter:ActionNotSupported", "Optional action not implemented")))
                : ("200 OK", Envelope(answer));
        }
    }

    /// <summary>Password digest of the UsernameToken profile: Base64(SHA1(nonce + created + password)).</summary>
    bool Authorized(XElement? header)
    {
        var token = header?.Element(Wsse + "Security")?.Element(Wsse + "UsernameToken");
        if (token == null || (string?)token.Element(Wsse + "Username") != _user) return false;
        var nonce = Convert.FromBase64String((string?)token.Element(Wsse + "Nonce") ?? "");
        var created = token.Elements().FirstOrDefault(e => e.Name.LocalName == "Created")?.Value ?? "";
        var digest = SHA1.HashData([.. nonce, .. Encoding.UTF8.GetBytes(created), .. Encoding.UTF8.GetBytes(_password)]);
        return (string?)token.Element(Wsse + "Password") == Convert.ToBase64String(digest);
    }

    static string Envelope(XElement body, XElement? header = null) =>
        new XDocument(new XElement(S + "Envelope",
            new XAttribute(XNamespace.Xmlns + "s", S), new XAttribute(XNamespace.Xmlns + "tt", Tt),
            new XElement(S + "Header", header), new XElement(S + "Body", body))).ToString(SaveOptions.DisableFormatting);

    static XElement Fault(string code, string subcode, string reason) =>
        new(S + "Fault",
            new XAttribute(XNamespace.Xmlns + "env", S), new XAttribute(XNamespace.Xmlns + "ter", "http://www.onvif.org/ver10/error"),
            new XElement(S + "Code", new XElement(S + "Value", code), new XElement(S + "Subcode", new XElement(S + "Value", subcode))),
            new XElement(S + "Reason", new XElement(S + "Text", new XAttribute(XNamespace.Xml + "lang", "en"), reason)));

    string Base => $"http://127.0.0.1:{HttpPort}";

    /// <summary>The answer element of one operation, or null for an operation the camera lacks.</summary>
    XElement? Answer(XElement op)
    {
        string ChildValue(XNamespace ns, string name) => (string?)op.Element(ns + name) ?? "";
        switch (op.Name.LocalName)
        {
            case "GetSystemDateAndTime":
                var now = DateTime.UtcNow;
                return new XElement(Tds + "GetSystemDateAndTimeResponse", new XElement(Tds + "SystemDateAndTime",
                    new XElement(Tt + "DateTimeType", "NTP"), new XElement(Tt + "DaylightSavings", false),
                    new XElement(Tt + "UTCDateTime",
                        new XElement(Tt + "Time", new XElement(Tt + "Hour", now.Hour), new XElement(Tt + "Minute", now.Minute), new XElement(Tt + "Second", now.Second)),
                        new XElement(Tt + "Date", new XElement(Tt + "Year", now.Year), new XElement(Tt + "Month", now.Month), new XElement(Tt + "Day", now.Day)))));
            case "GetDeviceInformation":
                return new XElement(Tds + "GetDeviceInformationResponse",
                    new XElement(Tds + "Manufacturer", "StandIn"), new XElement(Tds + "Model", "ONVIF-1"),
                    new XElement(Tds + "FirmwareVersion", "1.0"), new XElement(Tds + "SerialNumber", "0001"), new XElement(Tds + "HardwareId", "SI-1"));
            case "GetScopes":
                return new XElement(Tds + "GetScopesResponse", Scopes().Select(s =>
                    new XElement(Tds + "Scopes", new XElement(Tt + "ScopeDef", "Fixed"), new XElement(Tt + "ScopeItem", s))));
            case "GetServices":
                return new XElement(Tds + "GetServicesResponse",
                    Service("http://www.onvif.org/ver10/device/wsdl", "/onvif/device_service"),
                    Service("http://www.onvif.org/ver10/media/wsdl", "/onvif/media_service"),
                    Service("http://www.onvif.org/ver20/ptz/wsdl", "/onvif/ptz_service"),
                    Service("http://www.onvif.org/ver20/imaging/wsdl", "/onvif/imaging_service"));
            case "GetCapabilities":
                return new XElement(Tds + "GetCapabilitiesResponse", new XElement(Tds + "Capabilities",
                    new XElement(Tt + "Device", new XElement(Tt + "XAddr", Base + "/onvif/device_service")),
                    new XElement(Tt + "Events", new XElement(Tt + "XAddr", Base + "/onvif/event_service"),
                        new XElement(Tt + "WSSubscriptionPolicySupport", false), new XElement(Tt + "WSPullPointSupport", true),
                        new XElement(Tt + "WSPausableSubscriptionManagerInterfaceSupport", false)),
                    new XElement(Tt + "Imaging", new XElement(Tt + "XAddr", Base + "/onvif/imaging_service")),
                    new XElement(Tt + "Media", new XElement(Tt + "XAddr", Base + "/onvif/media_service")),
                    new XElement(Tt + "PTZ", new XElement(Tt + "XAddr", Base + "/onvif/ptz_service"))));
            case "GetNetworkInterfaces":
                return new XElement(Tds + "GetNetworkInterfacesResponse", new XElement(Tds + "NetworkInterfaces",
                    new XAttribute("token", "eth0"), new XElement(Tt + "Enabled", true),
                    new XElement(Tt + "Info", new XElement(Tt + "Name", "eth0"), new XElement(Tt + "HwAddress", "00:11:22:33:44:55")),
                    new XElement(Tt + "IPv4", new XElement(Tt + "Enabled", _state.IPv4Enabled), new XElement(Tt + "Config",
                        new XElement(Tt + "Manual", new XElement(Tt + "Address", _state.Address), new XElement(Tt + "PrefixLength", _state.Prefix)),
                        new XElement(Tt + "DHCP", _state.Dhcp)))));
            case "SetNetworkInterfaces":
                var ipv4 = op.Element(Tds + "NetworkInterface")!.Element(Tt + "IPv4")!;
                var manual = ipv4.Element(Tt + "Manual");
                if (manual != null) { _state.Address = (string)manual.Element(Tt + "Address")!; _state.Prefix = (int)manual.Element(Tt + "PrefixLength")!; }
                if (ipv4.Element(Tt + "DHCP") is { } dhcp) _state.Dhcp = (bool)dhcp;
                if (ipv4.Element(Tt + "Enabled") is { } enabled) _state.IPv4Enabled = (bool)enabled;
                return new XElement(Tds + "SetNetworkInterfacesResponse", new XElement(Tds + "RebootNeeded", true));
            case "GetNetworkProtocols":
                return new XElement(Tds + "GetNetworkProtocolsResponse", _state.Protocols.Select(p => new XElement(Tds + "NetworkProtocols",
                    new XElement(Tt + "Name", p.Name), new XElement(Tt + "Enabled", p.Enabled), p.Ports.Select(port => new XElement(Tt + "Port", port)))));
            case "SetNetworkProtocols":
                foreach (var p in op.Elements(Tds + "NetworkProtocols"))
                {
                    var name = (string)p.Element(Tt + "Name")!;
                    _state.Protocols.RemoveAll(x => x.Name == name);
                    _state.Protocols.Add(new Protocol(name, (bool)p.Element(Tt + "Enabled")!, p.Elements(Tt + "Port").Select(x => (int)x).ToArray()));
                }
                return new XElement(Tds + "SetNetworkProtocolsResponse");
            case "SystemReboot":
                Reboots++;
                return new XElement(Tds + "SystemRebootResponse", new XElement(Tds + "Message", "Rebooting in 30 seconds"));
            case "GetProfiles":
                return new XElement(Trt + "GetProfilesResponse", _state.Encoders.Select((e, i) => new XElement(Trt + "Profiles",
                    new XAttribute("token", $"Profile_{i + 1}"), new XElement(Tt + "Name", $"Profile {i + 1}"), new XElement(e))));
            case "GetVideoSources":
                return new XElement(Trt + "GetVideoSourcesResponse", new XElement(Trt + "VideoSources", new XAttribute("token", "VideoSource_1"),
                    new XElement(Tt + "Framerate", 25), new XElement(Tt + "Resolution", new XElement(Tt + "Width", 1920), new XElement(Tt + "Height", 1080))));
            case "GetStreamUri":
                return new XElement(Trt + "GetStreamUriResponse", new XElement(Trt + "MediaUri",
                    new XElement(Tt + "Uri", $"rtsp://127.0.0.1:554/{ChildValue(Trt, "ProfileToken")}/stream"), new XElement(Tt + "InvalidAfterConnect", false),
                    new XElement(Tt + "InvalidAfterReboot", false), new XElement(Tt + "Timeout", "PT0S")));
            case "GetVideoEncoderConfigurations":
                return new XElement(Trt + "GetVideoEncoderConfigurationsResponse", _state.Encoders.Select(e => Rename(e, Trt + "Configurations")));
            case "GetVideoEncoderConfigurationOptions":
                return new XElement(Trt + "GetVideoEncoderConfigurationOptionsResponse", new XElement(Trt + "Options",
                    Range("QualityRange", 1, 10),
                    new XElement(Tt + "JPEG", Resolution("ResolutionsAvailable", 640, 480), Range("FrameRateRange", 1, 25), Range("EncodingIntervalRange", 1, 1)),
                    new XElement(Tt + "H264", Resolution("ResolutionsAvailable", 1920, 1080), Resolution("ResolutionsAvailable", 1280, 720), Range("GovLengthRange", 1, 100),
                        Range("FrameRateRange", 1, 25), Range("EncodingIntervalRange", 1, 1), new XElement(Tt + "H264ProfilesSupported", "Main")),
                    new XElement(Tt + "Extension", new XElement(Tt + "H264", Range("BitrateRange", 64, 8192)))));
            case "SetVideoEncoderConfiguration":
                var configuration = op.Element(Trt + "Configuration")!;
                var index = _state.Encoders.FindIndex(e => (string?)e.Attribute("token") == (string?)configuration.Attribute("token"));
                if (index < 0) return null;
                _state.Encoders[index] = Rename(configuration, Tt + "VideoEncoderConfiguration");
                return new XElement(Trt + "SetVideoEncoderConfigurationResponse");
            case "GetNodes":
                return new XElement(Tptz + "GetNodesResponse", new XElement(Tptz + "PTZNode", new XAttribute("token", "PTZNode_1"),
                    new XAttribute("FixedHomePosition", true), new XElement(Tt + "Name", "PTZ"),
                    new XElement(Tt + "SupportedPTZSpaces",
                        new XElement(Tt + "ContinuousPanTiltVelocitySpace", new XElement(Tt + "URI", "http://www.onvif.org/ver10/tptz/PanTiltSpaces/VelocityGenericSpace"), FloatRange("XRange"), FloatRange("YRange")),
                        new XElement(Tt + "ContinuousZoomVelocitySpace", new XElement(Tt + "URI", "http://www.onvif.org/ver10/tptz/ZoomSpaces/VelocityGenericSpace"), FloatRange("XRange"))),
                    new XElement(Tt + "MaximumNumberOfPresets", 16), new XElement(Tt + "HomeSupported", true)));
            case "GetPresets":
                return new XElement(Tptz + "GetPresetsResponse", _state.Presets.Select(p =>
                    new XElement(Tptz + "Preset", new XAttribute("token", p.Key), new XElement(Tt + "Name", p.Value))));
            case "SetPreset":
                var token = ChildValue(Tptz, "PresetToken");
                if (token.Length == 0) token = $"Preset_{++_state.LastPreset}";
                _state.Presets[token] = ChildValue(Tptz, "PresetName");
                return new XElement(Tptz + "SetPresetResponse", new XElement(Tptz + "PresetToken", token));
            case "RemovePreset":
                return _state.Presets.Remove(ChildValue(Tptz, "PresetToken")) ? new XElement(Tptz + "RemovePresetResponse") : null;
            case "GotoPreset":
                if (!_state.Presets.ContainsKey(ChildValue(Tptz, "PresetToken"))) return null;
                _state.Position = ChildValue(Tptz, "PresetToken");
                return new XElement(Tptz + "GotoPresetResponse");
            case "ContinuousMove":
                _state.Position = "moving";
                return new XElement(Tptz + "ContinuousMoveResponse");
            case "Stop":
                return new XElement(Tptz + "StopResponse");
            case "GetPresetTours":
                return new XElement(Tptz + "GetPresetToursResponse", _state.Tours.Values.Select(t => Rename(t, Tptz + "PresetTour")));
            case "GetPresetTour":
                return _state.Tours.TryGetValue(ChildValue(Tptz, "PresetTourToken"), out var tour)
                    ? new XElement(Tptz + "GetPresetTourResponse", Rename(tour, Tptz + "PresetTour")) : null;
            case "CreatePresetTour":
                var tourToken = $"Tour_{++_state.LastTour}";
                _state.Tours[tourToken] = new XElement(Tt + "PresetTour", new XAttribute("token", tourToken), new XElement(Tt + "Name", tourToken),
                    new XElement(Tt + "Status", new XElement(Tt + "State", "Idle")), new XElement(Tt + "AutoStart", false));
                return new XElement(Tptz + "CreatePresetTourResponse", new XElement(Tptz + "PresetTourToken", tourToken));
            case "ModifyPresetTour":
                var modified = op.Element(Tptz + "PresetTour")!;
                if (!_state.Tours.ContainsKey((string)modified.Attribute("token")!)) return null;
                _state.Tours[(string)modified.Attribute("token")!] = Rename(modified, Tt + "PresetTour");
                return new XElement(Tptz + "ModifyPresetTourResponse");
            case "GetPresetTourOptions":
                return new XElement(Tptz + "GetPresetTourOptionsResponse", new XElement(Tptz + "Options", new XElement(Tt + "AutoStart", true),
                    new XElement(Tt + "TourSpot", new XElement(Tt + "PresetDetail", _state.Presets.Keys.Select(k => new XElement(Tt + "PresetToken", k))),
                        new XElement(Tt + "StayTime", new XElement(Tt + "Min", "PT1S"), new XElement(Tt + "Max", "PT1H")))));
            case "OperatePresetTour":
                if (!_state.Tours.TryGetValue(ChildValue(Tptz, "PresetTourToken"), out var operated)) return null;
                operated.Element(Tt + "Status")!.Element(Tt + "State")!.Value = ChildValue(Tptz, "Operation") == "Start" ? "Touring" : "Idle";
                return new XElement(Tptz + "OperatePresetTourResponse");
            case "RemovePresetTour":
                return _state.Tours.Remove(ChildValue(Tptz, "PresetTourToken")) ? new XElement(Tptz + "RemovePresetTourResponse") : null;
            case "GetImagingSettings":
                return new XElement(Timg + "GetImagingSettingsResponse", Rename(_state.Imaging, Timg + "ImagingSettings"));
            case "GetOptions":
                return new XElement(Timg + "GetOptionsResponse", new XElement(Timg + "ImagingOptions",
                    new XElement(Tt + "Brightness", new XElement(Tt + "Min", 0), new XElement(Tt + "Max", 100)),
                    new XElement(Tt + "Contrast", new XElement(Tt + "Min", 0), new XElement(Tt + "Max", 100)),
                    new XElement(Tt + "IrCutFilterModes", "ON"), new XElement(Tt + "IrCutFilterModes", "OFF"), new XElement(Tt + "IrCutFilterModes", "AUTO")));
            case "SetImagingSettings":
                _state.Imaging = Rename(op.Element(Timg + "ImagingSettings")!, Tt + "ImagingSettings");
                return new XElement(Timg + "SetImagingSettingsResponse");
        }
        return null;
    }

    IEnumerable<string> Scopes() => ["onvif://www.onvif.org/type/video_encoder", "onvif://www.onvif.org/hardware/ONVIF-1", $"onvif://www.onvif.org/name/{Name}"];

    static XElement Service(string ns, string path) => new(Tds + "Service", new XElement(Tds + "Namespace", ns), new XElement(Tds + "XAddr", path));
    static XElement Rename(XElement e, XName name) => new(name, e.Attributes(), e.Nodes());
    static XElement Range(string name, int min, int max) => new(Tt + name, new XElement(Tt + "Min", min), new XElement(Tt + "Max", max));
    static XElement FloatRange(string name) => new(Tt + name, new XElement(Tt + "Min", -1), new XElement(Tt + "Max", 1));
    static XElement Resolution(string name, int width, int height) => new(Tt + name, new XElement(Tt + "Width", width), new XElement(Tt + "Height", height));

    /// <summary>Answers WS-Discovery probes to their sender; only senders on the loopback interface.</summary>
    async Task DiscoveryLoop()
    {
        while (!_stop.IsCancellationRequested)
        {
            UdpReceiveResult received;
            try { received = await _discovery.ReceiveAsync(_stop.Token); }
            catch (Exception) { return; }
            if (!IPAddress.IsLoopback(received.RemoteEndPoint.Address)) continue;
            try
            {
                var probe = XDocument.Parse(Encoding.UTF8.GetString(received.Buffer)).Root!;
                if (probe.Element(S + "Body")?.Element(D + "Probe") == null) continue;
                var messageId = (string?)probe.Element(S + "Header")?.Element(Wsa + "MessageID");
                var header = new XElement(S + "Header",
                    new XElement(Wsa + "Action", "http://schemas.xmlsoap.org/ws/2005/04/discovery/ProbeMatches"),
                    new XElement(Wsa + "MessageID", $"urn:uuid:{Guid.NewGuid()}"),
                    new XElement(Wsa + "RelatesTo", messageId),
                    new XElement(Wsa + "To", "http://schemas.xmlsoap.org/ws/2004/08/addressing/role/anonymous"));
                var body = new XElement(D + "ProbeMatches", new XAttribute(XNamespace.Xmlns + "dn", "http://www.onvif.org/ver10/network/wsdl"),
                    new XElement(D + "ProbeMatch",
                        new XElement(Wsa + "EndpointReference", new XElement(Wsa + "Address", "urn:uuid:5f5a69c2-e0ae-504f-829b-00112233445")),
                        new XElement(D + "Types", "dn:NetworkVideoTransmitter"),
                        new XElement(D + "Scopes", string.Join(' ', Scopes())),
                        new XElement(D + "XAddrs", Base + "/onvif/device_service"),
                        new XElement(D + "MetadataVersion", 1)));
                var envelope = new XDocument(new XElement(S + "Envelope", header, new XElement(S + "Body", body))).ToString(SaveOptions.DisableFormatting);
                await _discovery.SendAsync(Encoding.UTF8.GetBytes(envelope), received.RemoteEndPoint, _stop.Token);
            }
            catch (Exception) { }
        }
    }
}
