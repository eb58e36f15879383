using System.Net;
using System.Net.Sockets;
using System.Text;

namespace TelreRex.Analytics.Sources.Tests;

/// <summary>
/// Stand-in for an RTSP camera on 127.0.0.1 with a free port: it answers OPTIONS, DESCRIBE (one
/// H.264 track), SETUP (RTP interleaved in the connection), PLAY and TEARDOWN, and on PLAY sends
/// its access units at 25 fps as RTP packets (single NAL units, FU-A for the large ones).
/// </summary>
internal sealed class RtspCamera : IDisposable
{
    private readonly TcpListener _listener = new(IPAddress.Loopback, 0);
    private readonly IReadOnlyList<IReadOnlyList<byte[]>> _accessUnits;
    private readonly CancellationTokenSource _stop = new();

    /// <param name="accessUnits">The NAL units (without start codes) of each access unit.</param>
    public RtspCamera(IReadOnlyList<IReadOnlyList<byte[]>> accessUnits)
    {
        _accessUnits = accessUnits;
        _listener.Start();
        _ = Task.Run(AcceptAsync);
    }

    public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

    private async Task AcceptAsync()
    {
        while (!_stop.IsCancellationRequested)
        {
            var client = await _listener.AcceptTcpClientAsync(_stop.Token);
            _ = Task.Run(() => ServeAsync(client));
        }
    }

    private async Task ServeAsync(TcpClient client)
    {
        using var _ = client;
        var stream = client.GetStream();
        var reader = new StreamReader(stream, Encoding.ASCII);
        try
        {
            while (await reader.ReadLineAsync(_stop.Token) is { Length: > 0 } requestLine)
            {
                var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                while (await reader.ReadLineAsync(_stop.Token) is { Length: > 0 } line)
                    headers[line[..line.IndexOf(':')]] = line[(line.IndexOf(':') + 1)..].Trim();
                var method = requestLine.Split(' ')[0];
                var reply = $"RTSP/1.0 200 OK\r\nCSeq: {headers["CSeq"]}\r\n";
                var body = "";
                switch (method)
                {
                    case "DESCRIBE":
                        var sets = string.Join(",", _accessUnits.SelectMany(u => u).Where(n => (n[0] & 0x1F) is 7 or 8)
                            .Take(2).Select(Convert.ToBase64String));
                        body = "v=0\r\no=- 0 0 IN IP4 127.0.0.1\r\ns=Stand-in\r\nt=0 0\r\nm=video 0 RTP/AVP 96\r\n" +
                               $"a=rtpmap:96 H264/90000\r\na=fmtp:96 packetization-mode=1;sprop-parameter-sets={sets}\r\na=control:track1\r\n";
                        reply += $"Content-Base: rtsp://127.0.0.1:{Port}/stream/\r\nContent-Type: application/sdp\r\n";
                        break;
                    case "SETUP":
                        reply += $"Transport: {headers["Transport"]}\r\nSession: 5150;timeout=60\r\n";
                        break;
                    case "PLAY":
                        reply += "Session: 5150\r\n";
                        break;
                }
                reply += $"Content-Length: {Encoding.ASCII.GetByteCount(body)}\r\n\r\n{body}";
                await stream.WriteAsync(Encoding.ASCII.GetBytes(reply), _stop.Token);
                if (method == "PLAY")
                    await SendAsync(stream);
            }
        }
        catch (Exception e) when (e is IOException or OperationCanceledException)
        {
        }
    }

    private async Task SendAsync(Stream stream)
    {
        ushort sequence = 0;
        for (var frame = 0; frame < _accessUnits.Count; frame++)
        {
            var units = _accessUnits[frame];
            for (var i = 0; i < units.Count; i++)
            {
                var nal = units[i];
                var last = i == units.Count - 1;
                if (nal.Length <= 1400)
                {
                    await SendRtpAsync(stream, sequence++, frame, last, nal);
                    continue;
                }
                for (var at = 1; at < nal.Length; at += 1400)
                {
                    var size = Math.Min(1400, nal.Length - at);
                    var end = at + size == nal.Length;
                    var fuHeader = (byte)((at == 1 ? 0x80 : 0) | (end ? 0x40 : 0) | (nal[0] & 0x1F));
                    var payload = new[] { (byte)((nal[0] & 0xE0) | 28), fuHeader }.Concat(nal.Skip(at).Take(size)).ToArray();
                    await SendRtpAsync(stream, sequence++, frame, last && end, payload);
                }
            }
            await Task.Delay(40, _stop.Token);
        }
    }

    private async Task SendRtpAsync(Stream stream, ushort sequence, int frame, bool marker, byte[] payload)
    {
        var timestamp = (uint)(frame * 3600);
        var packet = new byte[4 + 12 + payload.Length];
        packet[0] = (byte)'$';
        packet[2] = (byte)((12 + payload.Length) >> 8);
        packet[3] = (byte)(12 + payload.Length);
        packet[4] = 0x80;
        packet[5] = (byte)((marker ? 0x80 : 0) | 96);
        packet[6] = (byte)(sequence >> 8);
        packet[7] = (byte)sequence;
        packet[8] = (byte)(timestamp >> 24);
        packet[9] = (byte)(timestamp >> 16);
        packet[10] = (byte)(timestamp >> 8);
        packet[11] = (byte)timestamp;
        payload.CopyTo(packet, 16);
        await stream.WriteAsync(packet, _stop.Token);
    }

    public void Dispose()
    {
        _stop.Cancel();
        _listener.Stop();
    }
}
