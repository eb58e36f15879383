using System.Net;
using TelreRex;
using VideoServer;

namespace TelreRex.Tests;

/// <summary>
/// The video-server stand-in on free ports of 127.0.0.1, with a connected client when asked.
/// </summary>
internal sealed class StandIn : IDisposable
{
    public StandIn(int protocolVersion = 1)
    {
        Server = new VideoServerStandIn(Path.Combine(AppContext.BaseDirectory, "server.txt"), protocolVersion: protocolVersion);
        Server.Start();
    }

    public VideoServerStandIn Server { get; }

    public static CancellationToken Timeout => new CancellationTokenSource(TimeSpan.FromSeconds(10)).Token;

    public async Task<DirectConnectedServer> ConnectAsync(string login = "root", string password = "root")
    {
        var client = new DirectConnectedServer("127.0.0.1", (ushort)Server.Port, new NetworkCredential(login, password));
        await client.ConnectAsync(Timeout);
        return client;
    }

    /// <summary>
    /// Waits until the condition holds, for at most ten seconds. A collection that the connection's
    /// thread changes while the condition reads it is read again.
    /// </summary>
    public static async Task WaitFor(Func<bool> condition)
    {
        var deadline = DateTime.UtcNow.AddSeconds(10);
        while (!Holds(condition))
        {
            if (DateTime.UtcNow > deadline)
                throw new TimeoutException();
            await Task.Delay(20);
        }
    }

    private static bool Holds(Func<bool> condition)
    {
        try
        {
            return condition();
        }
        catch (InvalidOperationException)
        {
            return false;
        }
    }

    public void Dispose() => Server.Dispose();
}
