// Stand-in for RtspClientSharp's RtspClient: an RTSP session over one TCP connection. ConnectAsync
// sends DESCRIBE and SETUP (RTP interleaved on channels 0-1), PLAY starts the stream (LivePlayAsync,
// or ReceiveAsync when nothing has played yet), and ReceiveAsync reads RTP packets and raises
// FrameReceived for each H.264 access unit put back together (single NAL, STAP-A and FU-A packets).
using System.Net;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Extensions.Logging;
using RtspClientSharp.RawFrames;
using RtspClientSharp.RawFrames.Video;
using RtspClientSharp.Rtsp;

namespace RtspClientSharp;

public class RtspClient : IDisposable
{
    private static readonly byte[] StartCode = { 0, 0, 0, 1 };

    private readonly ConnectionParameters _parameters;
    private readonly RtspRequestParams _requestParams;
    private readonly ILogger? _logger;
    private TcpClient? _tcp;
    private Stream? _stream;
    private int _cseq;
    private string? _session;
    private string? _challenge;
    private string _contentBase = "";
    private string _trackUri = "";
    private byte[] _spsPps = Array.Empty<byte>();
    private bool _playing;
    private long _firstRtpTimestamp = -1;
    private readonly List<byte[]> _nalUnits = new();
    private MemoryStream? _fragment;
    private uint _unitTimestamp;

    public event EventHandler<RawFrame>? FrameReceived;

    public event EventHandler? Disconnected;

    public RtspClient(ConnectionParameters connectionParameters, RtspRequestParams? requestParams = null, ILogger? logger = null)
    {
        _parameters = connectionParameters ?? throw new ArgumentNullException(nameof(connectionParameters));
        _requestParams = requestParams ?? new RtspRequestParams();
        _logger = logger;
    }

    public Task ConnectAsync(RtspRequestParams requestParams)
    {
        _requestParams.InitialTimestamp = requestParams.InitialTimestamp;
        _requestParams.IsSetTimestampInClock = requestParams.IsSetTimestampInClock;
        return ConnectAsync(requestParams.Token);
    }

    public async Task ConnectAsync(CancellationToken token)
    {
        var uri = _parameters.ConnectionUri;
        using var timeout = CancellationTokenSource.CreateLinkedTokenSource(token);
        timeout.CancelAfter(_parameters.ConnectTimeout);
        _tcp = new TcpClient { NoDelay = true };
        await _tcp.ConnectAsync(uri.Host, uri.Port > 0 ? uri.Port : 554, timeout.Token);
        _stream = _tcp.GetStream();
        _contentBase = uri.GetLeftPart(UriPartial.Query);

        var describe = await RequestAsync("DESCRIBE", _contentBase, "Accept: application/sdp\r\n", timeout.Token);
        if (describe.Headers.TryGetValue("content-base", out var contentBase))
            _contentBase = contentBase;
        ReadSdp(describe.Body);

        var setup = await RequestAsync("SETUP", _trackUri, "Transport: RTP/AVP/TCP;unicast;interleaved=0-1\r\n", timeout.Token);
        if (!setup.Headers.TryGetValue("session", out var session))
            throw new RtspClientException("SETUP answered without a session");
        _session = session.Split(';')[0].Trim();
        _logger?.LogDebug("RTSP session {Session} on {Uri}", _session, uri);
    }

    /// <summary>
    /// Sends PLAY: from now on for a live stream, else from the start of the recording.
    /// </summary>
    public async Task LivePlayAsync(bool live, CancellationToken token)
    {
        await RequestAsync("PLAY", _contentBase, live ? "Range: npt=now-\r\n" : "Range: npt=0.000-\r\n", token);
        _playing = true;
    }

    /// <summary>
    /// Reads the stream until the token is cancelled (returns), the server closes it or it stays
    /// silent for the receive timeout (throws, after Disconnected).
    /// </summary>
    public async Task ReceiveAsync(CancellationToken token)
    {
        if (_stream is null)
            throw new InvalidOperationException("Not connected");
        if (!_playing)
            await LivePlayAsync(true, token);
        try
        {
            while (true)
            {
                using var silence = CancellationTokenSource.CreateLinkedTokenSource(token);
                silence.CancelAfter(_parameters.ReceiveTimeout);
                var first = new byte[1];
                try
                {
                    await ReadExactAsync(first, silence.Token);
                    if (first[0] == (byte)'$')
                    {
                        var header = new byte[3];
                        await ReadExactAsync(header, silence.Token);
                        var packet = new byte[(header[1] << 8) | header[2]];
                        await ReadExactAsync(packet, silence.Token);
                        if (header[0] == 0)
                            OnRtpPacket(packet);
                    }
                    else
                        await ReadResponseAsync(first[0], silence.Token);
                }
                catch (OperationCanceledException) when (!token.IsCancellationRequested)
                {
                    throw new RtspClientException("No data within the receive timeout");
                }
            }
        }
        catch (OperationCanceledException) when (token.IsCancellationRequested)
        {
        }
        catch (Exception e) when (e is IOException or RtspClientException or ObjectDisposedException)
        {
            Disconnected?.Invoke(this, EventArgs.Empty);
            throw e as RtspClientException ?? new RtspClientException("Connection lost", e);
        }
    }

    private void ReadSdp(string sdp)
    {
        string? control = null;
        var inVideo = false;
        foreach (var raw in sdp.Split('\n'))
        {
            var line = raw.Trim();
            if (line.StartsWith("m="))
                inVideo = line.StartsWith("m=video");
            else if (inVideo && line.StartsWith("a=control:"))
                control = line["a=control:".Length..];
            else if (inVideo && line.StartsWith("a=fmtp:") && line.Contains("sprop-parameter-sets="))
            {
                var sets = line[(line.IndexOf("sprop-parameter-sets=", StringComparison.Ordinal) + 21)..].Split(';')[0];
                _spsPps = sets.Split(',').SelectMany(s => StartCode.Concat(Convert.FromBase64String(s))).ToArray();
            }
        }

        if (control is null)
            throw new RtspClientException("The session description has no video track");
        _trackUri = control.Contains("://") ? control
            : control == "*" ? _contentBase
            : _contentBase.TrimEnd('/') + "/" + control;
    }

    private void OnRtpPacket(byte[] packet)
    {
        if (packet.Length < 12 || packet[0] >> 6 != 2)
            return;
        var offset = 12 + (packet[0] & 0x0F) * 4;
        if ((packet[0] & 0x10) != 0 && packet.Length >= offset + 4)
            offset += 4 + ((packet[offset + 2] << 8) | packet[offset + 3]) * 4;
        var end = (packet[0] & 0x20) != 0 ? packet.Length - packet[^1] : packet.Length;
        if (offset >= end)
            return;
        var marker = (packet[1] & 0x80) != 0;
        var timestamp = (uint)((packet[4] << 24) | (packet[5] << 16) | (packet[6] << 8) | packet[7]);
        if (_nalUnits.Count > 0 && timestamp != _unitTimestamp)
            EmitAccessUnit();
        _unitTimestamp = timestamp;

        var payload = packet.AsSpan(offset, end - offset);
        switch (payload[0] & 0x1F)
        {
            case 24: // STAP-A: 16-bit sizes, each followed by a NAL unit
                for (var i = 1; i + 2 <= payload.Length;)
                {
                    var size = (payload[i] << 8) | payload[i + 1];
                    i += 2;
                    if (i + size > payload.Length)
                        break;
                    _nalUnits.Add(payload.Slice(i, size).ToArray());
                    i += size;
                }
                break;
            case 28: // FU-A: a NAL unit in pieces, its header rebuilt from the indicator and the FU header
                if (payload.Length < 2)
                    break;
                if ((payload[1] & 0x80) != 0)
                {
                    _fragment = new MemoryStream();
                    _fragment.WriteByte((byte)((payload[0] & 0xE0) | (payload[1] & 0x1F)));
                }
                if (_fragment is null)
                    break;
                _fragment.Write(payload[2..]);
                if ((payload[1] & 0x40) != 0)
                {
                    _nalUnits.Add(_fragment.ToArray());
                    _fragment = null;
                }
                break;
            default:
                _nalUnits.Add(payload.ToArray());
                break;
        }

        if (marker)
            EmitAccessUnit();
    }

    private void EmitAccessUnit()
    {
        var slices = new MemoryStream();
        var sei = new MemoryStream();
        var parameterSets = new MemoryStream();
        var isKey = false;
        foreach (var nal in _nalUnits)
        {
            var type = nal[0] & 0x1F;
            var target = type switch { 6 => sei, 7 or 8 => parameterSets, _ => slices };
            isKey |= type == 5;
            target.Write(StartCode);
            target.Write(nal);
        }
        _nalUnits.Clear();
        if (parameterSets.Length > 0)
            _spsPps = parameterSets.ToArray();
        if (slices.Length == 0)
            return;

        if (_firstRtpTimestamp < 0)
            _firstRtpTimestamp = _unitTimestamp;
        var time = _requestParams.IsSetTimestampInClock
            ? DateTime.Now
            : _requestParams.InitialTimestamp.AddSeconds((_unitTimestamp - (uint)_firstRtpTimestamp) / 90000.0);
        var frameSegment = new ArraySegment<byte>(slices.ToArray());
        var seiSegment = sei.Length > 0 ? new ArraySegment<byte>(sei.ToArray()) : default;
        RawFrame frame = isKey
            ? new RawH264IFrame(time, frameSegment, new ArraySegment<byte>(_spsPps), seiSegment)
            : new RawH264PFrame(time, frameSegment, seiSegment);
        FrameReceived?.Invoke(this, frame);
    }

    private sealed record Response(int Status, Dictionary<string, string> Headers, string Body);

    private async Task<Response> RequestAsync(string method, string uri, string headers, CancellationToken token)
    {
        for (var attempt = 0; ; attempt++)
        {
            var request = new StringBuilder($"{method} {uri} RTSP/1.0\r\nCSeq: {++_cseq}\r\nUser-Agent: RtspClientSharp\r\n");
            if (_challenge is not null)
                request.Append("Authorization: ").Append(Authorize(method, uri)).Append("\r\n");
            if (_session is not null)
                request.Append("Session: ").Append(_session).Append("\r\n");
            request.Append(headers).Append("\r\n");
            await _stream!.WriteAsync(Encoding.ASCII.GetBytes(request.ToString()), token);

            Response response;
            do
            {
                var first = new byte[1];
                await ReadExactAsync(first, token);
                response = await ReadResponseAsync(first[0], token);
            } while (response.Status == 0);

            if (response.Status == 401 && attempt == 0 && _parameters.Credentials is not null
                && response.Headers.TryGetValue("www-authenticate", out var challenge))
            {
                _challenge = challenge;
                continue;
            }
            if (response.Status == 401)
                throw new InvalidCredentialException($"{method} refused: wrong or missing login");
            if (response.Status != 200)
                throw new RtspClientException($"{method} answered {response.Status}");
            return response;
        }
    }

    /// <summary>
    /// Basic, or Digest (RFC 2617, without qop) when the server's challenge asks for it.
    /// </summary>
    private string Authorize(string method, string uri)
    {
        var credentials = _parameters.Credentials!;
        if (!_challenge!.StartsWith("Digest", StringComparison.OrdinalIgnoreCase))
            return "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes($"{credentials.UserName}:{credentials.Password}"));

        string Field(string name)
        {
            var at = _challenge!.IndexOf(name + "=\"", StringComparison.OrdinalIgnoreCase);
            return at < 0 ? "" : _challenge![(at + name.Length + 2).._challenge!.IndexOf('"', at + name.Length + 2)];
        }

        static string Md5(string text) => Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(text)));
        var realm = Field("realm");
        var nonce = Field("nonce");
        var response = Md5($"{Md5($"{credentials.UserName}:{realm}:{credentials.Password}")}:{nonce}:{Md5($"{method}:{uri}")}");
        return $"Digest username=\"{credentials.UserName}\", realm=\"{realm}\", nonce=\"{nonce}\", uri=\"{uri}\", response=\"{response}\"";
    }

    /// <summary>
    /// Reads an RTSP message whose first byte is already read. A request from the server gets no
    /// answer and comes back with status 0.
    /// </summary>
    private async Task<Response> ReadResponseAsync(byte first, CancellationToken token)
    {
        var head = new StringBuilder().Append((char)first);
        var one = new byte[1];
        while (!head.ToString().EndsWith("\r\n\r\n"))
        {
            await ReadExactAsync(one, token);
            head.Append((char)one[0]);
        }

        var lines = head.ToString().Split("\r\n", StringSplitOptions.RemoveEmptyEntries);
        var headers = new Dictionary<string, string>();
        foreach (var line in lines.Skip(1))
        {
            var colon = line.IndexOf(':');
            if (colon > 0)
                headers[line[..colon].Trim().ToLowerInvariant()] = line[(colon + 1)..].Trim();
        }

        var body = "";
        if (headers.TryGetValue("content-length", out var length) && int.Parse(length) > 0)
        {
            var buffer = new byte[int.Parse(length)];
            await ReadExactAsync(buffer, token);
            body = Encoding.UTF8.GetString(buffer);
        }

        var status = lines[0].StartsWith("RTSP/") && lines[0].Split(' ') is { Length: > 1 } parts
            ? int.Parse(parts[1])
            : 0;
        return new Response(status, headers, body);
    }

    private async Task ReadExactAsync(byte[] buffer, CancellationToken token)
    {
        await _stream!.ReadExactlyAsync(buffer, token);
    }

    public void Dispose()
    {
        _stream?.Dispose();
        _tcp?.Dispose();
    }
}
