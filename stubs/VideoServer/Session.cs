// Stand-in for the video server: one client connection. It opens with the client's 4-byte session
// key; the body of every later packet, both ways, is XORed with the marker byte that the key
// selects (key modulo 8).
using System.Globalization;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;

namespace VideoServer;

internal sealed class Session : IDisposable
{
    private static readonly TimeSpan StreamPeriod = TimeSpan.FromMilliseconds(100);

    private readonly VideoServerStandIn _server;
    private readonly TcpClient _client;
    private readonly NetworkStream _stream;
    private readonly object _sendLock = new();
    private readonly object _stateLock = new();
    private readonly HashSet<int> _video = new();
    private readonly HashSet<int> _audio = new();
    private readonly HashSet<int> _events = new();
    private readonly HashSet<int> _archiveChannels = new();
    private byte _cipher;
    private string? _nonce;
    private bool _log;
    private int _keyFrame;
    private Timer? _streamTimer;
    private DateTime _position;
    private CancellationTokenSource? _playback;
    private volatile bool _disposed;

    public Session(VideoServerStandIn server, TcpClient client)
    {
        _server = server;
        _client = client;
        _stream = client.GetStream();
    }

    public bool IsLoggedIn { get; private set; }

    private ServerData Data => _server.Data;

    public async Task RunAsync()
    {
        try
        {
            var key = await ReadAsync(4);
            _cipher = Packets.Marker[BitConverter.ToUInt32(key) % Packets.Marker.Length];
            while (!_disposed)
            {
                var header = await ReadAsync(Packets.HeaderSize);
                var length = BitConverter.ToInt32(header, 12);
                if (!Packets.HasMarker(header) || length < 0 || length > Packets.MaxBodySize)
                    break;
                var body = await ReadAsync(length);
                Cipher(body);
                Handle(BitConverter.ToInt32(header, 8), body);
            }
        }
        catch (Exception)
        {
            // The client went away.
        }
        finally
        {
            Dispose();
        }
    }

    private async Task<byte[]> ReadAsync(int count)
    {
        var buffer = new byte[count];
        await _stream.ReadExactlyAsync(buffer);
        return buffer;
    }

    private void Cipher(byte[] data)
    {
        for (var i = 0; i < data.Length; i++)
            data[i] ^= _cipher;
    }

    public void Send(int type, byte[] body)
    {
        var copy = (byte[])body.Clone();
        Cipher(copy);
        SendRaw(Packets.Concat(Packets.Header(type, copy.Length), copy));
    }

    public void SendRaw(byte[] bytes)
    {
        try
        {
            lock (_sendLock)
                _stream.Write(bytes);
        }
        catch (Exception)
        {
            Dispose();
        }
    }

    /// <summary>
    /// A 72-byte disk record (size, enabled, total and free MiB, model); the stand-in has one disk.
    /// </summary>
    private static byte[] DiskRecord(string model)
    {
        var record = new byte[72];
        BitConverter.GetBytes(record.Length).CopyTo(record, 0);
        record[8] = 1;
        BitConverter.GetBytes(1024u).CopyTo(record, 16);
        BitConverter.GetBytes(512u).CopyTo(record, 20);
        Packets.Text.GetBytes(model).CopyTo(record, 24);
        return record;
    }

    private void SendText(int type, string text) => Send(type, Packets.Text.GetBytes(text));

    private void SendValue(string key, string value) => SendText(Packets.Reply, $"value {key}={value}");

    private void SendSignal(string signal) => SendText(Packets.Event, $"signal {signal}");

    private void Handle(int type, byte[] body)
    {
        if (body.Length == 0)
            return;
        var command = body[0];
        if (type == Packets.StringCommand)
            HandleText(command, Packets.Text.GetString(body, 1, body.Length - 1));
        else if (type == Packets.BinaryCommand && IsLoggedIn)
            HandleBinary(command, body.AsSpan(1).ToArray());
    }

    private void HandleText(byte command, string text)
    {
        switch (command)
        {
            case Packets.Hello:
                SendValue("protocol", _server.ProtocolVersion.ToString(CultureInfo.InvariantCulture));
                return;
            case Packets.Login:
                Login(text, digest: false);
                return;
            case Packets.Login2:
                Login(text, digest: true);
                return;
            case Packets.TokenLogin:
                // Approval comes from the enterprise service, which this stand-in does not have.
                SendSignal("access=wait");
                return;
        }

        if (!IsLoggedIn)
            return;

        switch (command)
        {
            case Packets.Get:
                Get(text);
                break;
            case Packets.Set:
                var pair = text.Split('=', 2);
                if (pair.Length == 2)
                {
                    Data.Set(pair[0], pair[1]);
                    Broadcast(s => s.SendValue(pair[0], pair[1]));
                }
                break;
            case Packets.Unset:
                if (Data.Remove(text))
                    Broadcast(s => s.SendSignal("removed=" + text));
                break;
            case Packets.Create:
                CreateUser(text);
                break;
            case Packets.Delete:
                DeleteUser(text);
                break;
            case Packets.Halt:
                _server.RebootCount++;
                _ = Task.Delay(100).ContinueWith(_ => _server.DropConnections());
                break;
            case Packets.GetImage:
                var channel = int.Parse(text.Split(' ')[0], CultureInfo.InvariantCulture) & 0x1F;
                SendFrame(channel, DateTime.UtcNow);
                break;
            case Packets.Subscribe:
            case Packets.Unsubscribe:
                Subscribe(int.Parse(text, CultureInfo.InvariantCulture), command == Packets.Subscribe);
                break;
            case Packets.OnvifSetup:
                _server.Onvif.Setup(text);
                break;
            case Packets.GetJson when text == "onvifDiscovery":
                SendText(Packets.OnvifDiscoveryList, _server.Onvif.ListJson());
                break;
        }
    }

    /// <summary>
    /// Plain: "login"="password". Newer servers first hand out a nonce for "login" and then take
    /// LOGIN2 "login"="md5hex(nonce + password)".
    /// </summary>
    private void Login(string text, bool digest)
    {
        var parts = text.Split('=', 2);
        var user = Data.FindUser(parts[0].Trim('"'));
        if (parts.Length == 1 && _server.ProtocolVersion > 0)
        {
            _nonce = Convert.ToHexString(RandomNumberGenerator.GetBytes(8)).ToLowerInvariant();
            SendSignal("nonce=" + _nonce);
            return;
        }

        var given = parts.Length == 2 ? parts[1].Trim('"') : string.Empty;
        var expected = user < 0 ? null : digest ? Digest(_nonce ?? string.Empty, Data.Password(user)) : Data.Password(user);
        if (expected == null || given != expected || (digest && _nonce == null))
        {
            SendSignal("access=denied");
            return;
        }

        IsLoggedIn = true;
        SendSignal("login=" + Data.Level(user).ToString(CultureInfo.InvariantCulture));
    }

    private static string Digest(string nonce, string password)
        => Convert.ToHexString(MD5.HashData(Packets.Text.GetBytes(nonce + password))).ToLowerInvariant();

    private void Get(string name)
    {
        switch (name)
        {
            case "all":
                Send(Packets.AllSettings, Packets.Text.GetBytes(SettingsDump()));
                break;
            case "time":
                SendValue("time", Packets.TimeIndex(DateTime.UtcNow).ToString(CultureInfo.InvariantCulture));
                break;
            default:
                var value = Data.Get(name);
                if (value != null)
                    SendValue(name, value);
                break;
        }
    }

    /// <summary>
    /// The settings as nested tags: &lt;video&gt;&lt;input&gt;&lt;[0]&gt;&lt;name = "Entrance" /&gt;...
    /// </summary>
    private string SettingsDump()
    {
        var text = new StringBuilder();
        var open = new List<string>();
        foreach (var (key, value) in Data.Snapshot())
        {
            var parts = key.Split('.');
            var common = 0;
            while (common < open.Count && common < parts.Length - 1 && open[common] == parts[common])
                common++;
            for (var i = open.Count - 1; i >= common; i--)
                text.Append("</").Append(open[i]).Append(">\n");
            open.RemoveRange(common, open.Count - common);
            for (var i = common; i < parts.Length - 1; i++)
            {
                text.Append('<').Append(parts[i]).Append(">\n");
                open.Add(parts[i]);
            }

            text.Append('<').Append(parts[^1]).Append(" = \"").Append(ServerData.Unquote(value)).Append("\" />\n");
        }

        for (var i = open.Count - 1; i >= 0; i--)
            text.Append("</").Append(open[i]).Append(">\n");
        return text.ToString();
    }

    /// <summary>
    /// user "login" "password" level
    /// </summary>
    private void CreateUser(string text)
    {
        var parts = text.Split('"');
        if (parts.Length < 5 || parts[0].Trim() != "user")
            return;
        var keys = Data.AddUser(parts[1], parts[3], int.Parse(parts[4].Trim(), CultureInfo.InvariantCulture));
        Broadcast(s => { foreach (var key in keys) s.SendValue(key, Data.Get(key)!); });
    }

    /// <summary>
    /// user POSITION
    /// </summary>
    private void DeleteUser(string text)
    {
        var parts = text.Split(' ');
        if (parts.Length != 2 || parts[0] != "user" || !int.TryParse(parts[1], out var index) || index < 0 || index >= Data.UserCount)
            return;
        var (changed, removed) = Data.RemoveUser(index);
        Broadcast(s =>
        {
            foreach (var key in removed)
                s.SendSignal("removed=" + key);
            foreach (var key in changed)
                s.SendValue(key, Data.Get(key)!);
        });
    }

    private void Broadcast(Action<Session> send)
    {
        foreach (var session in _server.Sessions())
            send(session);
    }

    /// <summary>
    /// Old servers' subscriptions: video by channel (with flag bits), the analytics events 200 +
    /// channel, audio 300 + channel, the log 500.
    /// </summary>
    private void Subscribe(int code, bool on)
    {
        lock (_stateLock)
        {
            if (code == 500)
                SetLog(on);
            else if (code is >= 200 and < 232)
                Toggle(_events, code - 200, on);
            else if (code is >= 300 and < 400)
                Toggle(_audio, code - 300, on);
            else if (code < 100 || (code & 0x440) != 0)
                Toggle(_video, code & 0x1F, on);
            UpdateStream();
        }
    }

    private static void Toggle(HashSet<int> set, int channel, bool on)
    {
        if (on)
            set.Add(channel);
        else
            set.Remove(channel);
    }

    private void HandleBinary(byte command, byte[] data)
    {
        switch (command)
        {
            case Packets.OnvifTunnel:
                _ = _server.Onvif.ForwardAsync(data, answer => Send(Packets.Onvif, answer));
                break;
            case Packets.RealtimeFilter:
                lock (_stateLock)
                {
                    _video.Clear();
                    _audio.Clear();
                    _events.Clear();
                    for (var channel = 0; channel < data[2] && 4 + channel < data.Length; channel++)
                    {
                        var mode = data[4 + channel];
                        if ((mode & 0x1B) != 0)
                            _video.Add(channel);
                        if ((mode & 0x40) != 0)
                            _audio.Add(channel);
                        if ((mode & 0x80) != 0)
                            _events.Add(channel);
                    }

                    SetLog((data[1] & 1) != 0);
                    UpdateStream();
                }
                break;
            case Packets.GetDiskInfo:
                Send(Packets.DiskInfo, Packets.Concat(DiskRecord("stand-in disk"), DiskRecord("storage statistics")));
                break;
            case Packets.DaysListCommand:
                Send(Packets.DaysList, Days());
                break;
            case Packets.DayListCommand:
                Send(Packets.DayList, DayRecords(DateTime.UnixEpoch.AddDays(BitConverter.ToUInt32(data, 0))));
                break;
            case Packets.Filter:
            case Packets.PlayerExport:
                SetFilter(data);
                break;
            case Packets.Rewind:
                StopPlayback(report: false);
                _position = Packets.FromTimeIndex(BitConverter.ToUInt32(data, 0));
                break;
            case Packets.Play:
                var direction = unchecked((sbyte)data[0]);
                StopPlayback(report: direction == 0);
                if (direction > 0)
                    StartPlayback();
                break;
            case Packets.UpdateLicence:
                var licence = Packets.Text.GetString(data).TrimEnd('\0');
                if (licence.Length > 0)
                    _server.Licence = licence;
                SendSignal(licence.Length > 0 ? "update=complete" : "update=failed");
                break;
            case Packets.GetEventList:
                Send(Packets.EventList, Data.EventList);
                break;
            case Packets.SetEventList:
                Data.EventList = data.Length % 24 == 0 ? data : Array.Empty<byte>();
                break;
            case Packets.SetMacros:
                var id = BitConverter.ToInt32(data, 0);
                lock (Data.Macros)
                {
                    if (data.Length == 4)
                        Data.Macros.Remove(id);
                    else
                        Data.Macros[id] = WithoutPadding(data);
                }
                break;
            case Packets.GetMacrosList:
                Send(Packets.MacrosList, MacrosList());
                break;
            case Packets.GetMacros:
                byte[]? macro;
                lock (Data.Macros)
                    Data.Macros.TryGetValue(BitConverter.ToInt32(data, 0), out macro);
                if (macro != null)
                    Send(Packets.Macros, macro);
                break;
        }
    }

    /// <summary>
    /// Each macro's id, title length and title (ending with a zero byte); a single zero byte when
    /// there is none. A macro's title is the text of its first log packet.
    /// </summary>
    private byte[] MacrosList()
    {
        List<byte[]> entries;
        lock (Data.Macros)
            entries = Data.Macros.OrderBy(m => m.Key).Select(m =>
            {
                var title = Packets.Text.GetBytes(MacroTitle(m.Value) + "\0");
                return Packets.Concat(BitConverter.GetBytes(m.Key), BitConverter.GetBytes(title.Length), title);
            }).ToList();
        return entries.Count == 0 ? new byte[1] : Packets.Concat(entries.ToArray());
    }

    /// <summary>
    /// The macro without the empty commands that clients add to reach a minimum length.
    /// </summary>
    private static byte[] WithoutPadding(byte[] macro)
    {
        var parts = new List<byte[]> { macro[..4] };
        for (var offset = 4; offset + Packets.HeaderSize <= macro.Length;)
        {
            var length = BitConverter.ToInt32(macro, offset + 12);
            var empty = BitConverter.ToInt32(macro, offset + 8) == Packets.StringCommand && length <= 1;
            if (!empty)
                parts.Add(macro[offset..Math.Min(macro.Length, offset + Packets.HeaderSize + length)]);
            offset += Packets.HeaderSize + length;
        }

        return Packets.Concat(parts.ToArray());
    }

    private static string MacroTitle(byte[] macro)
    {
        for (var offset = 4; offset + Packets.HeaderSize <= macro.Length;)
        {
            var length = BitConverter.ToInt32(macro, offset + 12);
            if (BitConverter.ToInt32(macro, offset + 8) == Packets.Log)
                return Packets.Text.GetString(macro, offset + Packets.HeaderSize, length);
            offset += Packets.HeaderSize + length;
        }

        return string.Empty;
    }

    private void SetLog(bool on)
    {
        var wasOn = _log;
        _log = on;
        if (on && !wasOn)
        {
            foreach (var (user, command, text) in Data.LogLines)
                SendLog(user, command, text);
        }
    }

    /// <summary>
    /// A log entry: the media header, the IPv4 address, the command, the user name and the text.
    /// </summary>
    private void SendLog(string user, byte command, string text)
    {
        var name = Packets.Text.GetBytes(user);
        Send(Packets.Log, Packets.Concat(Packets.MediaHeader(0, 0, Packets.TimeIndex(DateTime.UtcNow)),
            new byte[] { 127, 0, 0, 1, command, (byte)name.Length }, name, Packets.Text.GetBytes(text)));
    }

    /// <summary>
    /// An analytics event of a channel whose events the client asked for: the media header, the
    /// event type, the start flag, the delta frame index and the description.
    /// </summary>
    public void SendAnalyticsEvent(int channel, byte eventType, string description)
    {
        lock (_stateLock)
        {
            if (!_events.Contains(channel))
                return;
        }

        Send(Packets.VideoAnalytics, Packets.Concat(Packets.MediaHeader(0, channel, Packets.TimeIndex(DateTime.UtcNow)),
            new byte[] { eventType, 1 }, BitConverter.GetBytes(0), Packets.Text.GetBytes(description)));
    }

    private void UpdateStream()
    {
        var streaming = _video.Count > 0 || _audio.Count > 0;
        if (streaming && _streamTimer == null)
            _streamTimer = new Timer(_ => StreamTick(), null, TimeSpan.Zero, StreamPeriod);
        else if (!streaming && _streamTimer != null)
        {
            _streamTimer.Dispose();
            _streamTimer = null;
        }
    }

    private void StreamTick()
    {
        int[] video, audio;
        lock (_stateLock)
        {
            video = _video.ToArray();
            audio = _audio.ToArray();
        }

        var now = DateTime.UtcNow;
        foreach (var channel in video)
            SendFrame(channel, now);
        foreach (var channel in audio)
            Send(Packets.PcmAudio, Packets.Concat(Packets.MediaHeader(_keyFrame, channel, Packets.TimeIndex(now)), new byte[320]));
    }

    /// <summary>
    /// A JPEG frame; live frames carry the speed 25 (frames a second), playback frames 0 (no
    /// key-frame offset).
    /// </summary>
    private void SendFrame(int channel, DateTime time, byte speed = 25)
    {
        if (Data.Frames.Count == 0)
            return;
        var index = Interlocked.Increment(ref _keyFrame);
        Send(Packets.Jpeg, Packets.Concat(Packets.MediaHeader(index, channel, Packets.TimeIndex(time), speed), Data.Frames[index % Data.Frames.Count]));
    }

    /// <summary>
    /// The days with records, in the 32-channel layout: day index, record, alarm and audio masks,
    /// misc byte.
    /// </summary>
    private byte[] Days()
    {
        return Data.Records.GroupBy(r => r.Begin.Date).OrderBy(g => g.Key)
            .SelectMany(g => Packets.Concat(BitConverter.GetBytes((uint)(g.Key - DateTime.UnixEpoch).TotalDays),
                BitConverter.GetBytes(Mask(g)), new byte[9]))
            .ToArray();
    }

    /// <summary>
    /// The records of a day: begin and end time indexes, record, alarm and audio masks, misc byte.
    /// </summary>
    private byte[] DayRecords(DateTime day)
    {
        return Data.Records.Where(r => r.Begin.Date == day).OrderBy(r => r.Begin)
            .SelectMany(r => Packets.Concat(BitConverter.GetBytes(Packets.TimeIndex(r.Begin)), BitConverter.GetBytes(Packets.TimeIndex(r.End)),
                BitConverter.GetBytes(1u << r.Channel), new byte[9]))
            .ToArray();
    }

    private static uint Mask(IEnumerable<(int Channel, DateTime Begin, DateTime End)> records)
        => records.Aggregate(0u, (mask, r) => mask | 1u << r.Channel);

    /// <summary>
    /// The player filter: 128 channel flag bytes then misc, direction, padding and the time index;
    /// or, on 32-channel servers, the camera mask first and the time index at byte 12.
    /// </summary>
    private void SetFilter(byte[] data)
    {
        lock (_stateLock)
        {
            _archiveChannels.Clear();
            if (data.Length >= 140)
            {
                for (var channel = 0; channel < 128; channel++)
                    if (data[channel] != 0)
                        _archiveChannels.Add(channel);
                _position = Packets.FromTimeIndex(BitConverter.ToUInt32(data, 132));
            }
            else if (data.Length >= 28)
            {
                var mask = BitConverter.ToUInt32(data, 0);
                for (var channel = 0; channel < 32; channel++)
                    if ((mask & 1u << channel) != 0)
                        _archiveChannels.Add(channel);
                _position = Packets.FromTimeIndex(BitConverter.ToUInt32(data, 12));
            }
        }
    }

    /// <summary>
    /// Plays forward from the position, one second of record a frame; at the end of the records it
    /// reports the position reset.
    /// </summary>
    private void StartPlayback()
    {
        var cancellation = new CancellationTokenSource();
        _playback = cancellation;
        _ = Task.Run(async () =>
        {
            while (!cancellation.IsCancellationRequested)
            {
                var records = Data.Records.Where(r => _archiveChannels.Contains(r.Channel) && r.End > _position).ToList();
                if (records.Count == 0)
                {
                    SendPosition(0);
                    return;
                }

                var next = records.Min(r => r.Begin);
                if (_position < next)
                    _position = next;
                foreach (var record in records.Where(r => r.Begin <= _position))
                    SendFrame(record.Channel, _position, 0);
                SendPosition(Packets.TimeIndex(_position));
                _position = _position.AddSeconds(1);
                await Task.Delay(10);
            }
        });
    }

    private void StopPlayback(bool report)
    {
        var playback = Interlocked.Exchange(ref _playback, null);
        playback?.Cancel();
        if (report)
            SendPosition(0);
    }

    private void SendPosition(uint timeIndex) => Send(Packets.PlayerPosition, BitConverter.GetBytes(timeIndex));

    public void Dispose()
    {
        if (_disposed)
            return;
        _disposed = true;
        _streamTimer?.Dispose();
        _playback?.Cancel();
        _server.Remove(this);
        _client.Dispose();
    }
}
