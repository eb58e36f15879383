using TelreRex.AnalyticsServer;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;

namespace TelreRex.ServerPlugins.Tests;

/// <summary>
/// The analytics server's stand-in reached through its plug-in (026) as the client connects it.
/// Linked into the tests that go through the plug-in.
/// </summary>
internal static class AnalyticsStandIn
{
    /// <summary>
    /// The stand-in started with enabled channels of these names, each with a camera's address and a
    /// plate detector, and the plug-in's server connected to it.
    /// </summary>
    public static async Task<IServer> ConnectWithChannelsAsync(global::AnalyticsServer.Server standIn, params string[] names)
    {
        Uri address = await standIn.StartAsync();
        using var http = new HttpClient { BaseAddress = address };
        http.DefaultRequestHeaders.Authorization = new("Basic", Convert.ToBase64String("admin:secret"u8.ToArray()));
        foreach (var name in names)
            (await http.PostAsync("api/channels/", new StringContent($"{{\"Name\":\"{name}\",\"IsEnabled\":true,\"Uri\":\"rtsp://127.0.0.1/{name}\",\"Analytics\":{{\"Detectors\":[{{\"DetectorType\":\"Plate\"}}]}}}}", System.Text.Encoding.UTF8, "application/json"))).EnsureSuccessStatusCode();
        IServerFactory factory = new AnalyticsServerPlugin().CreateFactory(new Services());
        var server = await factory.TryCreateServerAsync(Marker.ForServer(factory.Scheme, address.Host, address.Port), new ServerReporter(), CancellationToken.None);
        await server.ConnectAsync(new ServerConnectionInfo("admin", "secret", ConnectionReportFactory.Instance), CancellationToken.None);
        return server;
    }

    /// <summary>
    /// The client's services as the plug-in's factory is given them: none that it asks for.
    /// </summary>
    public sealed class Services : IServiceProvider
    {
        public object? GetService(Type serviceType) => null;
    }
}
