using TelreRex.Enterprise.Domain.Shared.Security;
using TelreRex.Messaging;

namespace TelreRex;

/// <summary>
/// A TCP session that logs in with a token instead of a password: the token goes to the server
/// (TOKENLOGIN) and to the enterprise service, which approves it at the server; the server then
/// answers with the access level. Without the enterprise service no login is tried.
/// </summary>
internal sealed class EnterpriseApprovedTcpSession : DirectConnectedTcpSession
{
	private readonly Func<bool> _isEnterpriseAvailable;
	private readonly Action<string, CancellationToken> _acquireApprove;

	public EnterpriseApprovedTcpSession(string host, ushort port, Func<bool> isEnterpriseAvailable, Action<string, CancellationToken> acquireApprove)
		: base(host, port, null)
	{
		_isEnterpriseAvailable = isEnterpriseAvailable;
		_acquireApprove = acquireApprove;
	}

	public override async Task<AccessLevel> LoginAsync(CancellationToken cancellationToken)
	{
		if (!_isEnterpriseAvailable())
			throw new EnterpriseUnavailableException();

		var token = Guid.NewGuid().ToString("N");
		var reply = RequestAsync(new LoginViaTokenCommand(token), IsLoginReply, cancellationToken);
		_acquireApprove(token, cancellationToken);
		return ToAccessLevel(await reply.ConfigureAwait(false));
	}
}
