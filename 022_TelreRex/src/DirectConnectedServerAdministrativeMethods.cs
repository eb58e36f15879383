/*
 * Adds user management to the administrative commands for a directly connected server: creation
 * sends one command, and removal is handed to a helper.
 */
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using TelreRex.Enterprise.Domain.Shared.Security;
using TelreRex.Messaging;

namespace TelreRex;

[PublicAPI]
public class DirectConnectedServerAdministrativeMethods : TelreRexServerAdministrativeMethods
{
	internal DirectConnectedServerAdministrativeMethods(DirectConnectedServer server) : base(server) { }

	public void CreateNewUser(string login, string password, AccessLevel accessLevel)
	{
		_server.SendRequest(new CreateUserCommand(login, password, accessLevel.ToServerValue()));
	}

	public Task RemoveExistingUserAsync(int userID, CancellationToken cancellationToken)
	{
		// The cast holds because the only constructor accepts a DirectConnectedServer.
		return RemoveUserHelper.RemoveAsync((DirectConnectedServer)_server, userID, cancellationToken);
	}
}
