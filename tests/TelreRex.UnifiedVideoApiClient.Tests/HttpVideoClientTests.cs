using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.UnifiedVideoApiClient.Exceptions;
using TelreRex.UnifiedVideoApiClient.JsonConverters;
using TelreRex.UnifiedVideoApiClient.Types;
using UnifiedVideoDevice;
using Xunit;

namespace TelreRex.UnifiedVideoApiClient.Tests;

public class HttpVideoClientTests : IAsyncLifetime
{
    private static readonly DateTime RecordStart = new(2024, 1, 5, 10, 0, 0, DateTimeKind.Utc);

    private readonly Device _device = new("admin", "secret") { SerialNumber = "UV1234" };
    private readonly string _outDirectory = Directory.CreateTempSubdirectory("uvclient").FullName;
    private Uri _baseUri = null!;

    public async Task InitializeAsync()
    {
        var gate = new DeviceCamera(1, 0, "Въезд") { HasPtz = true, IsRecording = true };
        gate.Recordings.Add((RecordStart, RecordStart.AddHours(2)));
        gate.Recordings.Add((RecordStart.AddHours(3), RecordStart.AddHours(4)));
        _device.Cameras.Add(gate);
        _device.Cameras.Add(new DeviceCamera(2, 1, "Склад") { SignalLost = true });
        _baseUri = await _device.StartAsync();
    }

    public async Task DisposeAsync()
    {
        await _device.DisposeAsync();
        Directory.Delete(_outDirectory, true);
    }

    private HttpVideoClient Connect(string password = "secret") =>
        new(new VideoOptions { BaseUri = _baseUri.AbsoluteUri, Login = "admin", Password = password });

    [Fact]
    public async Task DeviceInfoAndCamerasAreReadWithCp1251Titles()
    {
        using var client = Connect();

        DeviceInfo info = await client.GetDeviceInfoAsync();
        Cameras cameras = await client.GetCamerasAsync();

        Assert.Equal(("UV1234", "UV-NVR"), (info.SerialNumber, info.Model));
        Assert.Equal(new Camera(1, 0, CameraStatus.Working, true, "Въезд", true), cameras.List[0]);
        Assert.Equal(new Camera(2, 1, CameraStatus.SignalLost, false, "Склад", false), cameras.List[1]);
    }

    [Fact]
    public void Utf8StringsAreReadBeforeFallingBackToCp1251()
    {
        var json = Encoding.UTF8.GetBytes("{\"rtspurl\":\"rtsp://host/Камера\\u00201\"}");

        var url = JsonSerializer.Deserialize<RtspUrl>(json, DefaultSerializeOptions.Create());

        Assert.Equal("rtsp://host/Камера 1", url!.Url);
    }

    [Fact]
    public async Task LiveAndArchiveUrlsAndArchiveRangesAreRead()
    {
        using var client = Connect();

        RtspUrl live = await client.GetLiveUrlAsync(2);
        RtspUrl open = await client.GetArchiveUrlAsync(1, RecordStart);
        RtspUrl closed = await client.GetArchiveUrlAsync(1, RecordStart, RecordStart.AddMinutes(5));
        DateRange[] ranges = await client.GetArchiveRangesAsync(1);

        Assert.Equal("rtsp://127.0.0.1:554/live/ch1", live.Url);
        Assert.Equal("rtsp://127.0.0.1:554/archive/ch0?from=20240105T100000", open.Url);
        Assert.Equal("rtsp://127.0.0.1:554/archive/ch0?from=20240105T100000&to=20240105T100500", closed.Url);
        Assert.Equal(new[] { (RecordStart, RecordStart.AddHours(2)), (RecordStart.AddHours(3), RecordStart.AddHours(4)) },
            ranges.Select(range => (range.StartDate, range.EndDate)));
    }

    [Fact]
    public async Task CancelledRequestsAreNotSent()
    {
        using var client = Connect();
        var cancelled = new CancellationToken(true);

        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => client.GetArchiveRangesAsync(1, cancelled));
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => client.GetCamerasAsync(cancelled));
    }

    [Fact]
    public async Task ArchivePieceIsDownloadedToAFile()
    {
        using var client = Connect();

        await client.DownloadArchiveAsync(1, RecordStart.AddHours(2).AddSeconds(-2), RecordStart.AddHours(3).AddSeconds(1), _outDirectory);

        string file = Assert.Single(Directory.GetFiles(_outDirectory));
        Assert.Equal(".mp4", Path.GetExtension(file));
        Assert.Equal(new[] { "frame ch0 2024-01-05T11:59:58", "frame ch0 2024-01-05T11:59:59", "frame ch0 2024-01-05T13:00:00" },
            File.ReadAllLines(file));
    }

    [Fact]
    public async Task ArchivePieceDownloadedAgainReplacesTheLongerFile()
    {
        using var client = Connect();
        DateTime from = RecordStart.AddHours(2).AddSeconds(-2), to = RecordStart.AddHours(3).AddSeconds(1);
        await client.DownloadArchiveAsync(1, from, to, _outDirectory);
        string file = Assert.Single(Directory.GetFiles(_outDirectory));
        File.WriteAllText(file, new string('x', 1000));

        await client.DownloadArchiveAsync(1, from, to, _outDirectory);

        Assert.Equal(new[] { "frame ch0 2024-01-05T11:59:58", "frame ch0 2024-01-05T11:59:59", "frame ch0 2024-01-05T13:00:00" },
            File.ReadAllLines(file));
    }

    [Fact]
    public async Task WrongPasswordIsRefused()
    {
        using var client = Connect("wrong");

        var error = await Assert.ThrowsAsync<HttpRequestException>(() => client.GetDeviceInfoAsync());

        Assert.Equal(HttpStatusCode.Unauthorized, error.StatusCode);
    }

    [Fact]
    public async Task DownloadWithAWrongPasswordIsRefusedAndLeavesNoFile()
    {
        using var client = Connect("wrong");

        var error = await Assert.ThrowsAsync<HttpRequestException>(() => client.DownloadArchiveAsync(1, RecordStart, RecordStart.AddMinutes(1), _outDirectory));

        Assert.Equal(HttpStatusCode.Unauthorized, error.StatusCode);
        Assert.Empty(Directory.GetFiles(_outDirectory));
    }

    [Fact]
    public async Task EmptyRangeGivesNoFramesAndLeavesNoFile()
    {
        using var client = Connect();

        await Assert.ThrowsAsync<NoFramesException>(() => client.DownloadArchiveAsync(1, RecordStart, RecordStart, _outDirectory));
        await Assert.ThrowsAsync<ArgumentException>(() => client.DownloadArchiveAsync(1, RecordStart, RecordStart.AddSeconds(-1), _outDirectory));

        Assert.Empty(Directory.GetFiles(_outDirectory));
    }

    [Fact]
    public async Task CancelledDownloadLeavesNoFile()
    {
        using var client = Connect();
        using var cancellation = new CancellationTokenSource();

        Task download = client.DownloadArchiveAsync(1, RecordStart, RecordStart.AddHours(2), _outDirectory, cancellation.Token);
        while (!download.IsCompleted && !Directory.GetFiles(_outDirectory).Any(file => new FileInfo(file).Length > 0))
        {
            await Task.Delay(10);
        }
        cancellation.Cancel();

        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => download);
        Assert.Empty(Directory.GetFiles(_outDirectory));
    }
}
