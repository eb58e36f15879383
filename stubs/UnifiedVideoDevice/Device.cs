// Stand-in for the unified video device (its HTTP API), not the device itself: a plain HTTP server on
// 127.0.0.1 with a free port, holding its cameras and their archive in memory. It checks the login and
// password (Basic), writes its JSON in code page 1251 as the device does, hands out RTSP addresses
// that it builds for its cameras, and plays out an archive piece frame by frame.
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace UnifiedVideoDevice;

public class Device(string login, string password) : IAsyncDisposable
{
    private const string DateFormat = "yyyy-MM-ddTHH:mm:ss";
    private const string NoFramesPage = "<html>Range error, no frames</html>";
    private const int RtspPort = 554;

    private static readonly Encoding Cp1251 = CodePagesEncodingProvider.Instance.GetEncoding(1251)!;
    private static readonly JsonSerializerOptions JsonOptions = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    private WebApplication? _app;

    public string Vendor { get; init; } = "Unified";
    public string Model { get; init; } = "UV-NVR";
    public string SerialNumber { get; init; } = "UV0000001";
    public string Firmware { get; init; } = "1.0.0";
    public string PtzStatus { get; init; } = "idle";
    public List<DeviceCamera> Cameras { get; } = new();

    /// <summary>
    /// The player sends an archive piece one frame at a time, this far apart.
    /// </summary>
    public TimeSpan FrameDelay { get; init; } = TimeSpan.FromMilliseconds(1);

    /// <summary>
    /// Starts listening on 127.0.0.1 and returns the device's base address.
    /// </summary>
    public async Task<Uri> StartAsync()
    {
        WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseKestrel(kestrel => kestrel.Listen(IPAddress.Loopback, 0));
        _app = builder.Build();
        _app.Use(async (context, next) =>
        {
            if (IsAuthorized(context.Request))
            {
                await next(context);
                return;
            }

            context.Response.StatusCode = StatusCodes.Status401Unauthorized;
            context.Response.Headers.WWWAuthenticate = "Basic realm=\"device\"";
        });
        _app.MapGet("/getdeviceinfo", () => Json(new Dictionary<string, string>
        {
            ["firmware_version"] = Firmware,
            ["vendor"] = Vendor,
            ["model"] = Model,
            ["serial_number"] = SerialNumber,
            ["ptz-status"] = PtzStatus,
        }));
        _app.MapGet("/getcameras", () => Json(new
        {
            cameras = Cameras.Select(camera => new
            {
                id = camera.Id,
                channel = camera.Channel,
                status = camera.SignalLost ? "signal_lost" : "working",
                pts = camera.HasPtz,
                title = camera.Title,
                recording = camera.IsRecording,
            }),
        }));
        _app.MapGet("/getliveurl", (HttpRequest request, int cameraid) => WithCamera(cameraid, camera =>
            Json(new { rtspurl = $"rtsp://{request.Host.Host}:{RtspPort}/live/ch{camera.Channel}" })));
        _app.MapGet("/getarchiveurl", (HttpRequest request, int cameraid, string fromdatetime, string? todatetime) =>
            WithCamera(cameraid, camera =>
            {
                var url = $"rtsp://{request.Host.Host}:{RtspPort}/archive/ch{camera.Channel}?from={ParseTime(fromdatetime):yyyyMMddTHHmmss}";
                return Json(new { rtspurl = todatetime is null ? url : $"{url}&to={ParseTime(todatetime):yyyyMMddTHHmmss}" });
            }));
        _app.MapGet("/getarchiveranges", (int cameraid) => WithCamera(cameraid, camera => Json(new
        {
            cameraid = camera.Id,
            ranges = camera.Recordings.Select(range => new
            {
                from = new DateTimeOffset(range.From).ToUnixTimeSeconds(),
                to = new DateTimeOffset(range.To).ToUnixTimeSeconds(),
            }),
        })));
        _app.MapGet("/downloadarchivefile", (int cameraid, string fromdatetime, string todatetime, CancellationToken cancellationToken) =>
            WithCamera(cameraid, camera => Results.Stream(body => PlayAsync(camera, ParseTime(fromdatetime), ParseTime(todatetime), body, cancellationToken), "video/mp4")));
        await _app.StartAsync();
        string address = _app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();
        return new Uri(address + "/");
    }

    private async Task PlayAsync(DeviceCamera camera, DateTime from, DateTime to, Stream body, CancellationToken cancellationToken)
    {
        var sent = false;
        foreach (DateTime second in camera.FramesBetween(from, to))
        {
            await body.WriteAsync(Encoding.ASCII.GetBytes($"frame ch{camera.Channel} {second.ToString(DateFormat, System.Globalization.CultureInfo.InvariantCulture)}\n"), cancellationToken);
            await body.FlushAsync(cancellationToken);
            sent = true;
            await Task.Delay(FrameDelay, cancellationToken);
        }

        if (!sent)
        {
            await body.WriteAsync(Encoding.ASCII.GetBytes(NoFramesPage), cancellationToken);
        }
    }

    private bool IsAuthorized(HttpRequest request)
    {
        string? header = request.Headers.Authorization;
        string expected = Convert.ToBase64String(Encoding.UTF8.GetBytes($"{login}:{password}"));
        return header == $"Basic {expected}";
    }

    private IResult WithCamera(int cameraId, Func<DeviceCamera, IResult> answer)
    {
        DeviceCamera? camera = Cameras.FirstOrDefault(camera => camera.Id == cameraId);
        return camera is null ? Results.NotFound() : answer(camera);
    }

    private static DateTime ParseTime(string text) =>
        DateTime.SpecifyKind(DateTime.ParseExact(text, DateFormat, System.Globalization.CultureInfo.InvariantCulture), DateTimeKind.Utc);

    private static IResult Json(object value) =>
        Results.Bytes(Cp1251.GetBytes(JsonSerializer.Serialize(value, JsonOptions)), "application/json");

    public async ValueTask DisposeAsync()
    {
        if (_app is not null)
        {
            await _app.DisposeAsync();
        }
    }
}
