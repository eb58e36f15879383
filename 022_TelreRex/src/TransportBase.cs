using JetBrains.Annotations;
using TelreRex.Enterprise.Domain.Shared.Security;
using TelreRex.Messaging;

namespace TelreRex;

/// <summary>
/// What every transport shares: its events, and the requests that wait for a reply among the
/// messages that the transport raises (login, settings, time).
/// </summary>
internal abstract class TransportBase : ITransport
{
	public bool IsConnected { get; protected set; }

	public int ProtocolVersion { get; protected set; }

	public event EventHandler<TelreRexMessage> NewMessage;
	public event EventHandler<ErrorEventArgs> Error;
	public event EventHandler Disconnected;

	public abstract Task ConnectAsync(CancellationToken cancellationToken);

	public abstract void SendRequest(ISerializableCommand request);

	public abstract void Dispose();

	/// <summary>
	/// Logs in with the name and password of <paramref name="credential"/>: old servers (protocol 0)
	/// take them in plain text, newer ones a digest of the password and the nonce they hand out.
	/// </summary>
	protected async Task<AccessLevel> LoginAsync(System.Net.NetworkCredential credential, CancellationToken cancellationToken)
	{
		var login = credential.UserName ?? string.Empty;
		var password = credential.Password ?? string.Empty;
		TelreRexMessage reply;
		if (ProtocolVersion == 0)
		{
			reply = await RequestAsync(new LoginCommand(login, password), IsLoginReply, cancellationToken).ConfigureAwait(false);
		}
		else
		{
			reply = await RequestAsync(new ProbeLoginCommand(login), m => m is NonceSignal || IsLoginReply(m), cancellationToken).ConfigureAwait(false);
			if (reply is NonceSignal nonce)
				reply = await RequestAsync(new DigestLoginCommand(login, GetPasswordDigest(nonce.Nonce, password)), IsLoginReply, cancellationToken).ConfigureAwait(false);
		}

		return ToAccessLevel(reply);
	}

	/// <summary>
	/// The digest that LOGIN2 carries: the lowercase hex MD5 of the nonce followed by the password,
	/// in the servers' encoding.
	/// </summary>
	internal static string GetPasswordDigest([NotNull] string nonce, [NotNull] string password)
	{
		var bytes = Utils.TelreRexEncoding.Instance.GetBytes(nonce + password);
		return Convert.ToHexString(System.Security.Cryptography.MD5.HashData(bytes)).ToLowerInvariant();
	}

	protected static bool IsLoginReply(TelreRexMessage message)
		=> message is LoginSignal || message is AccessSignal { IsDenied: true } || message is PlayerSignal { IsConnectionLimit: true };

	protected static AccessLevel ToAccessLevel(TelreRexMessage reply)
	{
		return reply switch
		{
			LoginSignal login => new AccessLevel(login.AccessLevel),
			PlayerSignal => throw new ConnectionLimitException(),
			_ => throw new UnauthorizedAccessException("The server refused the login"),
		};
	}

	/// <summary>
	/// Sends the request and waits for the first message that matches; the transport's loss ends
	/// the wait with ServerDisconnectedException.
	/// </summary>
	internal async Task<TelreRexMessage> RequestAsync(ISerializableCommand request, Func<TelreRexMessage, bool> isReply, CancellationToken cancellationToken)
	{
		var reply = new TaskCompletionSource<TelreRexMessage>(TaskCreationOptions.RunContinuationsAsynchronously);

		void OnMessage(object sender, TelreRexMessage message)
		{
			if (isReply(message))
				reply.TrySetResult(message);
		}

		void OnDisconnected(object sender, EventArgs args) => reply.TrySetException(new ServerDisconnectedException());

		NewMessage += OnMessage;
		Disconnected += OnDisconnected;
		try
		{
			using var registration = cancellationToken.Register(() => reply.TrySetCanceled(cancellationToken));
			SendRequest(request);
			return await reply.Task.ConfigureAwait(false);
		}
		finally
		{
			NewMessage -= OnMessage;
			Disconnected -= OnDisconnected;
		}
	}

	protected void RaiseNewMessage(TelreRexMessage message) => NewMessage?.Invoke(this, message);

	protected void RaiseError(Exception exception) => Error?.Invoke(this, new ErrorEventArgs(exception));

	protected void RaiseDisconnected() => Disconnected?.Invoke(this, EventArgs.Empty);

	public abstract Task<AccessLevel> LoginAsync(CancellationToken cancellationToken);
}
