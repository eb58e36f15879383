using System.Diagnostics;
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;

namespace TelreRex.Exporter.Tests;

/// <summary>
/// The export service as its Program starts it, in-process; objectStoreUrl sets OBJECT_STORE_URL.
/// </summary>
internal sealed class ExporterHost(string? objectStoreUrl = null) : WebApplicationFactory<Program>
{
    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        if (objectStoreUrl is not null)
            builder.UseSetting("OBJECT_STORE_URL", objectStoreUrl);
    }

    /// <summary>
    /// A "direct" export request for the stand-in video server's channel (0 by default), from 10:00:00 on.
    /// </summary>
    public static object Request(VideoServerHost server, int seconds, string? outputPath = null, object? watermark = null,
        string password = VideoServerHost.Password, string codec = "H264", object? meta = null, int channel = 0) => new
    {
        source = new
        {
            type_connection = "direct", host = "127.0.0.1", port = server.Port, channel, username = VideoServerHost.User,
            password, start_position = VideoServerHost.RecordStart,
            end_position = VideoServerHost.RecordStart.AddSeconds(seconds)
        },
        watermark,
        output = new { path = outputPath ?? "", codec },
        meta
    };

    /// <summary>
    /// Polls the job until its status is one of <paramref name="statuses"/>.
    /// </summary>
    public static Task<JsonElement> WaitForAsync(HttpClient client, string id, params string[] statuses)
        => WaitForAsync(client, id, job => statuses.Contains(job.GetProperty("status").GetString()));

    public static async Task<JsonElement> WaitForAsync(HttpClient client, string id, Func<JsonElement, bool> done)
    {
        var watch = Stopwatch.StartNew();
        while (true)
        {
            var job = await client.GetFromJsonAsync<JsonElement>($"/api/v2/jobs/{id}");
            if (done(job) || watch.Elapsed > TimeSpan.FromSeconds(60))
                return job;
            await Task.Delay(50);
        }
    }

    /// <summary>
    /// The codec and packet count of a file's video stream, as ffprobe reads them.
    /// </summary>
    public static (string Codec, int Packets) ProbeVideo(string path)
    {
        using var probe = Process.Start(new ProcessStartInfo("ffprobe",
            ["-v", "error", "-select_streams", "v", "-count_packets", "-show_entries", "stream=codec_name,nb_read_packets",
             "-of", "csv=p=0", path]) { RedirectStandardOutput = true })!;
        var output = probe.StandardOutput.ReadToEnd().Trim().Split(',');
        probe.WaitForExit();
        return (output[0], int.Parse(output[1]));
    }
}
