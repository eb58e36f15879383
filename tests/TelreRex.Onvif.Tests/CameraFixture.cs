using System.Net;
using System.Net.Sockets;
using System.Text;
using Onvif;
using OnvifCamera;

namespace TelreRex.Onvif.Tests;

/// <summary>
/// A stand-in camera on free loopback ports, and proxies to it whose requests travel as the video
/// server's tunnel carries them: the HTTP text goes to the camera's address and the whole answer
/// comes back as text.
/// </summary>
public sealed class CameraFixture : IDisposable
{
    public CameraServer Camera { get; } = new(0, 0, "admin", "secret");

    public CameraFixture() => Camera.Start();

    public void Dispose() => Camera.Dispose();

    public T Session<T>(string path, string password = "secret") =>
        Proxy<T>.Create(new Uri($"http://127.0.0.1:{Camera.HttpPort}"), new NetworkCredential("admin", password), path,
            () => Task.FromResult(DateTime.UtcNow), CancellationToken.None, SendAsync, null);

    async Task<string> SendAsync(string request, CancellationToken cancellationToken)
    {
        using var client = new TcpClient();
        await client.ConnectAsync(IPAddress.Loopback, Camera.HttpPort, cancellationToken);
        var stream = client.GetStream();
        await stream.WriteAsync(Encoding.UTF8.GetBytes(request), cancellationToken);
        using var reader = new StreamReader(stream, Encoding.UTF8);
        return await reader.ReadToEndAsync(cancellationToken);
    }
}
