using TelreRex.Enterprise.Domain.Shared.Security;
using TelreRex.Messaging;

namespace TelreRex;

/// <summary>
/// A session that shares the server's control connection: its requests go to the server's
/// dispatcher, which also answers its login and hands it the frames and audio it subscribed to.
/// </summary>
internal sealed class TelreRexFakeSession : TransportBase
{
	private readonly Action<TelreRexFakeSession, ISerializableCommand> _sendRequest;
	private readonly Action<TelreRexFakeSession> _subscriptionCanceled;

	public TelreRexFakeSession(Action<TelreRexFakeSession, ISerializableCommand> sendRequest, Action<TelreRexFakeSession> subscriptionCanceled, AccessLevel accessLevel)
	{
		_sendRequest = sendRequest;
		_subscriptionCanceled = subscriptionCanceled;
		ProtocolVersion = 1;
	}

	public override Task ConnectAsync(CancellationToken cancellationToken)
	{
		IsConnected = true;
		return Task.CompletedTask;
	}

	public override Task<AccessLevel> LoginAsync(CancellationToken cancellationToken)
		=> LoginAsync(new System.Net.NetworkCredential(string.Empty, string.Empty), cancellationToken);

	public override void SendRequest(ISerializableCommand request)
	{
		if (!IsConnected)
			throw new ServerDisconnectedException();
		_sendRequest(this, request);
	}

	/// <summary>
	/// Hands a message to the connection that uses this session.
	/// </summary>
	public void Reply(TelreRexMessage message) => RaiseNewMessage(message);

	public override void Dispose()
	{
		if (!IsConnected)
			return;
		IsConnected = false;
		_subscriptionCanceled(this);
	}
}
