using System.ComponentModel;

namespace TelreRex.Client.SDK;

public static class ServerExtensions
{
    private static readonly TimeSpan ReconnectTimeout = TimeSpan.FromSeconds(15);

    /// <summary>
    /// Drops the connection, which the client's connector then makes again, and waits until the
    /// server has loaded its channels anew (or the timeout passes).
    /// </summary>
    public static async Task ForceReconnectAsync(this IServer server, CancellationToken cancellationToken)
    {
        var loaded = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        PropertyChangedEventHandler handler = (_, e) =>
        {
            if (e.PropertyName == nameof(IServer.ServerState) && server.ServerState == ServerState.ChannelsLoaded)
                loaded.TrySetResult();
        };
        server.PropertyChanged += handler;
        try
        {
            server.Disconnect();
            await Task.WhenAny(loaded.Task, Task.Delay(ReconnectTimeout, cancellationToken)).ConfigureAwait(false);
        }
        finally
        {
            server.PropertyChanged -= handler;
        }
    }
}
