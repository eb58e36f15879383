using System.Net;
using JetBrains.Annotations;
using TelreRex.Messaging;
using TelreRex.Enterprise.Domain.Shared.Security;

namespace TelreRex;

/// <summary>
/// A logged-in connection to a video server over a transport that the derived class creates.
/// Messages of the transport go to OnNewMessage; losing the transport closes the connection and
/// raises Disconnected.
/// </summary>
public abstract class ConnectionBase : NotifyObject, IConnection
{
	private static readonly TimeSpan KeepAliveInterval = TimeSpan.FromSeconds(10);

	private readonly object _syncRoot = new();
	private ITransport _transport;
	private Exception _transportError;
	private CancellationTokenSource _keepAlive;
	private bool _isConnected;

	public event EventHandler<DisconnectedEventArgs> Disconnected;

	public event EventHandler<MediaPacket> NewMedia;

	public bool IsConnected
	{
		get => _isConnected;
		private set => SetProperty(ref _isConnected, value, nameof(IsConnected));
	}

	/// <summary>
	/// The access level that the server granted at login.
	/// </summary>
	public AccessLevel AccessLevel { get; private set; }

	/// <summary>
	/// The protocol version the server announced; 0 for old servers.
	/// </summary>
	internal int ProtocolVersion { get; private set; }

	internal abstract ITransport CreateTransport();

	internal abstract NetworkCredential GetCredential();

	internal abstract void OnNewMessage(TelreRexMessage message);

	/// <summary>
	/// Runs after login, before the connection counts as connected.
	/// </summary>
	internal virtual Task ContinueConnectAsync(ITransport session, CancellationToken cancellationToken) => Task.CompletedTask;

	/// <summary>
	/// Connects and logs in; InvalidOperationException when the connection is already up.
	/// </summary>
	public virtual async Task ConnectAsync(CancellationToken cancellationToken)
	{
		if (IsConnected)
			throw new InvalidOperationException("The connection is already up");
		var transport = CreateTransport();
		transport.NewMessage += TransportOnNewMessage;
		transport.Error += TransportOnError;
		transport.Disconnected += TransportOnDisconnected;
		try
		{
			await transport.ConnectAsync(cancellationToken).ConfigureAwait(false);
			var accessLevel = await transport.LoginAsync(cancellationToken).ConfigureAwait(false);
			lock (_syncRoot)
			{
				_transport = transport;
				_transportError = null;
			}

			AccessLevel = accessLevel;
			ProtocolVersion = transport.ProtocolVersion;
			await ContinueConnectAsync(transport, cancellationToken).ConfigureAwait(false);
			if (!transport.IsConnected)
				throw new ServerDisconnectedException();
			IsConnected = true;
		}
		catch
		{
			lock (_syncRoot)
			{
				if (ReferenceEquals(_transport, transport))
					_transport = null;
			}

			Detach(transport);
			transport.Dispose();
			throw;
		}
	}

	public void Close() => Close(CloseReason.ClientClosing, null);

	protected virtual void Close(CloseReason reason, Exception exception)
	{
		ITransport transport;
		lock (_syncRoot)
		{
			transport = _transport;
			_transport = null;
			_keepAlive?.Cancel();
			_keepAlive = null;
		}

		if (transport == null)
			return;

		Detach(transport);
		transport.Dispose();
		var wasConnected = IsConnected;
		IsConnected = false;
		if (wasConnected)
			Disconnected?.Invoke(this, exception == null ? new DisconnectedEventArgs(reason) : new DisconnectedEventArgs(exception));
	}

	internal virtual void SendRequest(ISerializableCommand request)
	{
		var transport = _transport;
		if (transport == null)
			throw new ServerDisconnectedException();
		transport.SendRequest(request);
	}

	internal void EnsureConnected()
	{
		if (!IsConnected)
			throw new ServerDisconnectedException();
	}

	/// <summary>
	/// Asks the server for its time every few seconds while connected, so a dead link is noticed.
	/// </summary>
	protected void DoKeepAlive()
	{
		var cancellation = new CancellationTokenSource();
		lock (_syncRoot)
		{
			_keepAlive?.Cancel();
			_keepAlive = cancellation;
		}

		_ = Task.Run(async () =>
		{
			while (!cancellation.IsCancellationRequested)
			{
				try
				{
					await Task.Delay(KeepAliveInterval, cancellation.Token).ConfigureAwait(false);
					SendRequest(GetCommand.Time);
				}
				catch (Exception)
				{
					return;
				}
			}
		});
	}

	protected virtual void RaiseNewMedia([NotNull] MediaPacket mediaPacket)
	{
		NewMedia?.Invoke(this, mediaPacket);
	}

	private void TransportOnNewMessage(object sender, TelreRexMessage message) => OnNewMessage(message);

	private void TransportOnError(object sender, ErrorEventArgs args) => _transportError = args.GetException();

	private void TransportOnDisconnected(object sender, EventArgs args)
	{
		var error = _transportError;
		if (!ReferenceEquals(sender, _transport))
			return;
		Close(error is Networking.NetworkProtocolException ? CloseReason.ProtocolError : error == null ? CloseReason.ServerClosing : CloseReason.SocketError, error);
	}

	private void Detach(ITransport transport)
	{
		transport.NewMessage -= TransportOnNewMessage;
		transport.Error -= TransportOnError;
		transport.Disconnected -= TransportOnDisconnected;
	}
}
