using VideoServer;

namespace TelreRex.Exporter.Tests;

/// <summary>
/// The video-server stand-in on a free loopback port, with a channel 0 archive of JPEG frames, one
/// a second, from <see cref="RecordStart"/> on for an hour (videoserver.txt).
/// </summary>
internal sealed class VideoServerHost : IDisposable
{
    public const string User = "root";
    public const string Password = "root";
    public static readonly DateTime RecordStart = new(2025, 3, 4, 10, 0, 0);

    private readonly VideoServerStandIn _server = new(Path.Combine(AppContext.BaseDirectory, "videoserver.txt"));

    public VideoServerHost() => _server.Start();

    public int Port => _server.Port;

    public void Dispose() => _server.Dispose();
}
