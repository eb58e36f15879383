// Stand-in for the video server: the packet framing it speaks (16-byte header: the ASCII marker
// "VIPAKSRU", an int32 packet type and an int32 body length; bodies of at most 4 MiB; text in code
// page 1251).
using System.Text;

namespace VideoServer;

public static class Packets
{
    public const int HeaderSize = 16;
    public const int MaxBodySize = 4 * 1024 * 1024;
    public static readonly byte[] Marker = Encoding.ASCII.GetBytes("VIPAKSRU");

    // Packet types.
    public const int StringCommand = 0, Reply = 1, Event = 2, Picture = 4, BinaryCommand = 5, DaysList = 37, DayList = 38,
        PlayerPosition = 12, Jpeg = 13, Log = 14, Macros = 15, MacrosList = 16, EventList = 17, PcmAudio = 31, Onvif = 40, VideoAnalytics = 41, AllSettings = 52, OnvifDiscoveryList = 57, DiskInfo = 23;

    // String command codes.
    public const byte Get = 0, Set = 1, Unset = 3, Delete = 5, Create = 6, Login = 7, Halt = 9, GetImage = 10, Subscribe = 11,
        Unsubscribe = 12, Hello = 14, Login2 = 36, OnvifSetup = 38, GetJson = 39, TokenLogin = 40;

    // Binary command codes.
    public const byte DaysListCommand = 0, DayListCommand = 1, Filter = 2, Rewind = 3, Play = 4, GetMacros = 5, SetMacros = 6,
        GetMacrosList = 7, GetEventList = 8, SetEventList = 9, Ack = 13, OnvifTunnel = 18, RealtimeFilter = 23, UpdateLicence = 24, PlayerExport = 30, GetDiskInfo = 15;

    public static Encoding Text { get; } = CreateEncoding();

    private static Encoding CreateEncoding()
    {
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        return Encoding.GetEncoding(1251);
    }

    public static byte[] Header(int type, int length)
    {
        var header = new byte[HeaderSize];
        Marker.CopyTo(header, 0);
        BitConverter.GetBytes(type).CopyTo(header, 8);
        BitConverter.GetBytes(length).CopyTo(header, 12);
        return header;
    }

    public static bool HasMarker(byte[] header) => header.AsSpan(0, 8).SequenceEqual(Marker);

    /// <summary>
    /// The 12-byte media header: key frame index, channel, detector, speed, flags, time index.
    /// </summary>
    public static byte[] MediaHeader(int keyFrameIndex, int channel, uint timeIndex, byte speed = 25)
    {
        var header = new byte[12];
        BitConverter.GetBytes(keyFrameIndex).CopyTo(header, 0);
        header[4] = (byte)channel;
        header[6] = speed;
        BitConverter.GetBytes(timeIndex).CopyTo(header, 8);
        return header;
    }

    public static uint TimeIndex(DateTime time) => (uint)(time - DateTime.UnixEpoch).TotalSeconds;

    public static DateTime FromTimeIndex(uint timeIndex) => DateTime.UnixEpoch.AddSeconds(timeIndex);

    public static byte[] Concat(params byte[][] parts) => parts.SelectMany(p => p).ToArray();
}
