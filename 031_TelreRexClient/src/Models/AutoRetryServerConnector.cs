using TelreRex.Client.Localization;
using TelreRex.Client.SDK;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Client.Models;

/// <summary>
/// Reconnects the server whenever its state turns Disconnected, stepping through the retry policy's
/// delays, until it connects, hits a permanent error, runs out of delays or is disposed.
/// </summary>
internal class AutoRetryServerConnector : IServerConnector
{
    private readonly CancellationTokenSource _cancellation = new CancellationTokenSource();

    private bool _isConnecting;

    /// <summary> ctor </summary>
    public AutoRetryServerConnector(IServer server, ServerConnectorReporter reporter, IRetryPolicy retryPolicy, Func<IServer, ServerConnectionInfo> connectionInfoFactory)
    {
        Server = server ?? throw new ArgumentNullException(nameof(server));
        Reporter = reporter ?? throw new ArgumentNullException(nameof(reporter));
        RetryPolicy = retryPolicy ?? throw new ArgumentNullException(nameof(retryPolicy));
        ConnectionInfoFactory = connectionInfoFactory ?? throw new ArgumentNullException(nameof(connectionInfoFactory));

        Server.PropertyChanged += Server_PropertyChanged;
        Server.Disconnected += Server_Disconnected;
    }

    public IServer Server { get; }

    private ServerConnectorReporter Reporter { get; }

    private IRetryPolicy RetryPolicy { get; }

    private Func<IServer, ServerConnectionInfo> ConnectionInfoFactory { get; }

    private void Server_Disconnected(object sender, EventArgs e)
        => Reporter.ServerDisconnectedByOtherReason(Server);

    private void Server_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        bool changedToDisconnected = e.PropertyName == nameof(IServer.ServerState)
                                  && Server.ServerState == ServerState.Disconnected;
        if (changedToDisconnected)
        {
            // Once disposed, the token is cancelled, so a Disconnected state raised by
            // Server.Disconnect() in Dispose does not start a new connect loop.
            if (_cancellation.IsCancellationRequested)
                return;
            StartConnecting();
        }
    }

    public async void StartConnecting()
    {
        // Guards against overlapping loops: a second Disconnected state while a loop is running is
        // ignored.
        if (_isConnecting)
            return;
        _isConnecting = true;

        var globalCancellation = _cancellation.Token;
        // TakeWhile re-reads the flag before each delay, so a successful connect or Dispose ends
        // the loop after the current attempt. If the policy yields no delays, no attempt is made
        // and _isConnecting is cleared again.
        foreach (var delay in RetryPolicy.ReconnectDelays.TakeWhile(_ => _isConnecting))
        {
            try
            {
                // Waiting before the first attempt too means the first delay from the policy sets
                // how soon the first reconnect starts.
                await Task.Delay(delay, globalCancellation).ConfigureAwait(false);
                var report = await ConnectAsync(globalCancellation).ConfigureAwait(false);

                if (report.IsSuccess)
                {
                    _isConnecting = false;
                    Reporter.ServerConnected(Server);
                }
                else
                {
                    Reporter.ServerFailedToConnect(Server, report);
                }
                // A permanent error ends the loop without clearing _isConnecting, so later
                // Disconnected states no longer start a reconnect.
                if (report.IsErrorPermanent)
                    return;
            }
            catch (OperationCanceledException)
            {
                // Covers both the per-attempt connect timeout and disposal. After disposal the
                // loop still moves on to the next delay, where Task.Delay throws again at once.
                Reporter.ConnectionTimeout();
            }
            catch (Exception ex)
            {
                Reporter.UnexpectedConnectionError(ex);
            }
        }
        _isConnecting = false;
    }

    private async Task<IConnectionReport> ConnectAsync(CancellationToken cancellationToken)
    {
        // Each attempt is bounded by its own timeout, and the linked source also stops it when the
        // connector is disposed.
        using (var timeoutCancellation = new CancellationTokenSource(Timeouts.ConnectTimeout))
        using (var cancellation = CancellationTokenSource.CreateLinkedTokenSource(timeoutCancellation.Token, cancellationToken))
        {
            var info = ConnectionInfoFactory(Server);
            return await Server.ConnectAsync(info, cancellation.Token).ConfigureAwait(false);
        }
    }

    public void Dispose()
    {
        // Clearing the flag and cancelling before unsubscribing and disconnecting stops a running
        // loop and blocks any new one.
        _isConnecting = false;
        _cancellation.Cancel();

        Server.PropertyChanged -= Server_PropertyChanged;
        Server.Disconnected -= Server_Disconnected;

        Server.Disconnect();
        Reporter.ServerDisconnectedByUser(Server);

        _cancellation.Dispose();
    }
}
