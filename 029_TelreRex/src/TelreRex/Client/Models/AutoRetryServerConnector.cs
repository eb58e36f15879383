using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Client.Localization;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

/// <summary>
/// Keeps one server connected, retrying with the policy's delays and reporting every outcome to the
/// reporter.
/// </summary>
public class AutoRetryServerConnector : IServerConnector
{
	public IServer Server { get; }
	private bool _isConnecting;
	private readonly CancellationTokenSource _cancellation = new();
	private IServerConnectorReporter Reporter { get; }
	private IRetryPolicy RetryPolicy { get; }
	private Func<IServer, CancellationToken, Task<ServerConnectionInfo>> ConnectionInfoFactory { get; }

	public AutoRetryServerConnector(
		IServer server,
		IServerConnectorReporter reporter,
		IRetryPolicy retryPolicy,
		Func<IServer, CancellationToken, Task<ServerConnectionInfo>> connectionInfoFactory)
	{
		Server = server ?? throw new ArgumentNullException(nameof(server));
		Reporter = reporter ?? throw new ArgumentNullException(nameof(reporter));
		RetryPolicy = retryPolicy ?? throw new ArgumentNullException(nameof(retryPolicy));
		ConnectionInfoFactory = connectionInfoFactory ?? throw new ArgumentNullException(nameof(connectionInfoFactory));
		
		Server.PropertyChanged += Server_PropertyChanged;
		Server.Disconnected += Server_Disconnected;
	}

	private void Server_Disconnected(object? sender, EventArgs e)
	{
		Reporter.ServerDisconnectedByOtherReason(Server);
	}

	private void Server_PropertyChanged(object? sender, PropertyChangedEventArgs e)
	{
		// Any drop to Disconnected restarts the retry loop, unless this connector has been
		// disposed.
		if (e.PropertyName == nameof(IServer.ServerState) && Server.ServerState == ServerState.Disconnected)
		{
			if (_cancellation.IsCancellationRequested)
				return;

			StartConnecting();
		}
	}

	/// <summary>
	/// Fire-and-forget; the flag makes repeated calls a no-op while a loop is running.
	/// </summary>
	public async void StartConnecting()
	{
		if (_isConnecting)
			return;

		_isConnecting = true;

		var globalCancellation = _cancellation.Token;
		// The flag is checked before each delay, so a success or Dispose ends the loop; with an
		// endless policy it otherwise never stops.
		foreach (var delay in RetryPolicy.ReconnectDelays.TakeWhile(_ => _isConnecting))
		{
			try
			{
				// The first delay of the Fibonacci policy is zero, so the first attempt is
				// immediate.
				await Task.Delay(delay, globalCancellation).ConfigureAwait(false);

				var report = await ConnectAsync(globalCancellation)
					.ConfigureAwait(false);

				if (report.IsSuccess)
				{
					_isConnecting = false;
					Reporter.ServerConnected(Server);
				}
				else
				{
					Reporter.ServerFailedToConnect(Server, report);
				}

				// A permanent error stops retrying even though the flag stays set, so later
				// StartConnecting calls return at once.
				if (report.IsErrorPermanent)
					return;
			}
			catch (OperationCanceledException)
			{
				// Raised both by the connect timeout and by Dispose cancelling the global token;
				// the loop then continues to the next delay.
				Reporter.ConnectionTimeout();
			}
			catch (Exception e)
			{
				Reporter.UnexpectedConnectionError(e);
			}
		}
		_isConnecting = false;
	}

	private async Task<IConnectionReport> ConnectAsync(CancellationToken cancellationToken)
	{
		// Each attempt gets its own 10 second limit, linked with the connector-wide cancellation.
		using var timeoutCancellation = new CancellationTokenSource(Timeouts.ConnectTimeout);
		using var cancellation = CancellationTokenSource.CreateLinkedTokenSource(
			timeoutCancellation.Token,
			cancellationToken);

		var serverConnectionInfo = await ConnectionInfoFactory(Server, cancellation.Token)
			.ConfigureAwait(false);

		if (serverConnectionInfo == null)
			return new UnknownErrorReport();

		return await Server.ConnectAsync(serverConnectionInfo, cancellation.Token)
 			.ConfigureAwait(false);
	}

	public void Dispose()
	{
		_isConnecting = false;
		// Cancel first so the Disconnected state change caused below does not start a new loop.
		_cancellation.Cancel();

		Server.PropertyChanged -= Server_PropertyChanged;
		Server.Disconnected -= Server_Disconnected;
		Server.Disconnect();
		
		Reporter.ServerDisconnectedByUser(Server);
		// Any pending Task.Delay already observed the cancellation before the source is disposed.
		_cancellation.Dispose();
	}
}
