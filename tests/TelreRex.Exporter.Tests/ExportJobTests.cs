using System.Net;
using System.Net.Http.Json;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text.Json;
using Xunit;

namespace TelreRex.Exporter.Tests;

/// <summary>
/// Export jobs through the running service against the video-server stand-in: create, follow,
/// download and cancel, and the errors the endpoints answer.
/// </summary>
public sealed class ExportJobTests : IDisposable
{
    private readonly VideoServerHost _server = new();
    private readonly ExporterHost _exporter = new();
    private readonly HttpClient _client;
    private readonly string _folder = Directory.CreateTempSubdirectory("exporter-tests").FullName;

    public ExportJobTests() => _client = _exporter.CreateClient();

    [Fact]
    public async Task CreatedJobCopiesTheArchiveToAFileThatDownloads()
    {
        var path = Path.Combine(_folder, "clip.mp4");
        var created = await _client.PostAsJsonAsync("/api/jobs", ExporterHost.Request(_server, 10, path));
        var id = (await created.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("job_id").GetString()!;

        var job = await ExporterHost.WaitForAsync(_client, id, "completed", "failed");
        Assert.Equal("completed", job.GetProperty("status").GetString());
        Assert.Equal(100, job.GetProperty("progress").GetDouble());
        Assert.Equal(path, job.GetProperty("output_files")[0].GetString());

        var download = await _client.GetAsync($"/api/jobs/{id}/download");
        Assert.Equal("video/mp4", download.Content.Headers.ContentType?.MediaType);
        Assert.Equal(await File.ReadAllBytesAsync(path), await download.Content.ReadAsByteArrayAsync());
        // The stand-in plays a frame a second: the 11 in the period are there, and none after it.
        var (codec, packets) = ExporterHost.ProbeVideo(path);
        Assert.Equal("mjpeg", codec);
        Assert.Equal(11, packets);
    }

    [Fact]
    public async Task WatermarkedJobIsEncodedAgainInTheCodecAsked()
    {
        var path = Path.Combine(_folder, "watermarked.mp4");
        var request = ExporterHost.Request(_server, 10, path, new { text = "Пример", opacity = 0.5 }, codec: "H265");
        var created = await _client.PostAsJsonAsync("/api/v2/jobs", request);
        var id = (await created.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("job_id").GetString()!;

        Assert.Equal("completed", (await ExporterHost.WaitForAsync(_client, id, "completed", "failed")).GetProperty("status").GetString());
        var (codec, packets) = ExporterHost.ProbeVideo(path);
        Assert.Equal("hevc", codec);
        Assert.Equal(11, packets);
    }

    [Fact]
    public async Task JobWhoseEndIsBeforeItsStartFindsNoFrames()
    {
        var created = await _client.PostAsJsonAsync("/api/jobs", ExporterHost.Request(_server, -5, Path.Combine(_folder, "none.mp4")));
        var id = (await created.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("job_id").GetString()!;

        var job = await ExporterHost.WaitForAsync(_client, id, "completed", "failed");
        Assert.Equal("failed", job.GetProperty("status").GetString());
        Assert.Equal("No frames for the selected period", job.GetProperty("errors")[0].GetProperty("message").GetString());
    }

    [Fact]
    public async Task JobForAChannelTheServerLacksFailsAndLeavesNoConnectionOpen()
    {
        var created = await _client.PostAsJsonAsync("/api/jobs", ExporterHost.Request(_server, 10, Path.Combine(_folder, "lacking.mp4"), channel: 1000));
        var id = (await created.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("job_id").GetString()!;

        Assert.Equal("failed", (await ExporterHost.WaitForAsync(_client, id, "completed", "failed")).GetProperty("status").GetString());
        Assert.DoesNotContain(IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections(),
            c => c.RemoteEndPoint.Port == _server.Port && c.State == TcpState.Established);
    }

    [Fact]
    public async Task EventStreamFollowsAJobToItsEnd()
    {
        // The stream's headers come with its first event, so the job is created while it opens.
        var events = _client.GetAsync("/api/jobs/stream", HttpCompletionOption.ResponseHeadersRead);
        var created = await _client.PostAsJsonAsync("/api/jobs", ExporterHost.Request(_server, 100, Path.Combine(_folder, "sse.mp4")));
        var id = (await created.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("job_id").GetString();
        using var stream = await events;
        Assert.Equal("text/event-stream", stream.Content.Headers.ContentType?.MediaType);

        using var reader = new StreamReader(await stream.Content.ReadAsStreamAsync());
        var progress = new List<double>();
        while (await reader.ReadLineAsync() is { } line)
        {
            if (!line.StartsWith("data: "))
                continue;
            var job = JsonDocument.Parse(line[6..]).RootElement;
            if (job.GetProperty("job_id").GetString() != id)
                continue;
            progress.Add(job.GetProperty("progress").GetDouble());
            if (job.GetProperty("status").GetString() == "completed")
                break;
        }

        Assert.Equal(100, progress[^1]);
        Assert.Equal(progress.Order(), progress);
    }

    [Fact]
    public async Task CancelledJobStopsAndCannotBeCancelledAgain()
    {
        var created = await _client.PostAsJsonAsync("/api/jobs", ExporterHost.Request(_server, 3000, Path.Combine(_folder, "long.mp4")));
        var id = (await created.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("job_id").GetString()!;
        // Under way: connected, and the first frames exported.
        await ExporterHost.WaitForAsync(_client, id, job => job.GetProperty("progress").GetDouble() > 0);

        Assert.Equal(HttpStatusCode.NoContent, (await _client.DeleteAsync($"/api/jobs/{id}")).StatusCode);
        var job = await _client.GetFromJsonAsync<JsonElement>($"/api/jobs/{id}");
        Assert.Equal("canceled", job.GetProperty("status").GetString());
        Assert.Equal(HttpStatusCode.NotFound, (await _client.DeleteAsync($"/api/jobs/{id}")).StatusCode);
    }

    [Fact]
    public async Task RefusedLoginFailsTheJobAsAConnectionError()
    {
        var request = ExporterHost.Request(_server, 10, Path.Combine(_folder, "refused.mp4"), password: "wrong");
        var created = await _client.PostAsJsonAsync("/api/v2/jobs", request);
        var id = (await created.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("job_id").GetString()!;

        await AssertFailsToConnectAsync(id);
        Assert.False(File.Exists(Path.Combine(_folder, "refused.mp4")));
    }

    [Fact]
    public async Task PlatformJobWhoseApprovalFailsEndsAsAConnectionError()
    {
        // Nothing listens where the platform should be, so it approves no login.
        var closed = new TcpListener(IPAddress.Loopback, 0);
        closed.Start();
        var platform = $"http://127.0.0.1:{((IPEndPoint)closed.LocalEndpoint).Port}";
        closed.Stop();
        var source = new
        {
            type_connection = "platform", host = "127.0.0.1", port = _server.Port, channel = 0, inn = "1234567890",
            platform_url = platform, platform_jwt = "jwt",
            start_position = VideoServerHost.RecordStart, end_position = VideoServerHost.RecordStart.AddSeconds(10)
        };
        var created = await _client.PostAsJsonAsync("/api/v2/jobs", new { source, output = new { path = Path.Combine(_folder, "platform.mp4") } });
        var id = (await created.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("job_id").GetString()!;

        await AssertFailsToConnectAsync(id);
    }

    private async Task AssertFailsToConnectAsync(string id)
    {
        var job = await ExporterHost.WaitForAsync(_client, id, "completed", "failed");
        Assert.Equal("failed", job.GetProperty("status").GetString());
        var error = job.GetProperty("errors")[0];
        Assert.Equal("ArchiveConnection", error.GetProperty("block").GetString());
        Assert.Equal("connectionFailed", error.GetProperty("code").GetString());
    }

    [Fact]
    public async Task EndpointsAnswerBadRequestsAndUnknownJobs()
    {
        var badOpacity = ExporterHost.Request(_server, 10, watermark: new { text = "x", opacity = 1.5 });
        Assert.Equal(HttpStatusCode.BadRequest, (await _client.PostAsJsonAsync("/api/jobs", badOpacity)).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await _client.PostAsJsonAsync("/api/jobs", new { output = new { } })).StatusCode);

        var unknown = Guid.NewGuid();
        Assert.Equal(HttpStatusCode.NotFound, (await _client.GetAsync($"/api/jobs/{unknown}")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await _client.GetAsync($"/api/v2/jobs/{unknown}")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await _client.GetAsync($"/api/jobs/{unknown}/download")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await _client.DeleteAsync($"/api/jobs/{unknown}")).StatusCode);
    }

    [Fact]
    public async Task HealthChecksAnswerHealthy()
    {
        Assert.Equal("Healthy", await _client.GetStringAsync("/health"));
        Assert.Equal("Healthy", await _client.GetStringAsync("/alive"));
    }

    public void Dispose()
    {
        _client.Dispose();
        _exporter.Dispose();
        _server.Dispose();
        Directory.Delete(_folder, true);
    }
}
