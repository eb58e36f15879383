using System;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Client.Localization;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

/// <summary>
/// Builds auto-retry connectors that log in with a per-server user when one is configured.
/// </summary>
public class DefaultServerConnectorFactory : IServerConnectorFactory
{
	private ICurrentUser CurrentUser { get; }
	private IAlternativeUsersService AlternativeUsersService { get; }
	private IServerConnectorReporter ServerConnectorReporter { get; }

	public DefaultServerConnectorFactory(
		ICurrentUser currentUser,
		IAlternativeUsersService alternativeUsersService, 
		IServerConnectorReporter serverConnectorReporter)
	{
		CurrentUser = currentUser ?? throw new ArgumentNullException(nameof(currentUser));
		AlternativeUsersService = alternativeUsersService ?? throw new ArgumentNullException(nameof(alternativeUsersService));
		ServerConnectorReporter = serverConnectorReporter ?? throw new ArgumentNullException(nameof(serverConnectorReporter));
	}

	public IServerConnector CreateServerConnector(IServer server)
	{
		return new AutoRetryServerConnector(server, 
			ServerConnectorReporter, 
			new FibonacciRetryPolicy(), 
			GetServerConnectionInfo);
	}

	private Task<ServerConnectionInfo> GetServerConnectionInfo(IServer server, CancellationToken cancellationToken)
	{
		// A user set for this server's marker wins; otherwise the current user's credentials are
		// used.
		var user = AlternativeUsersService.GetUser(server.Marker) ?? CurrentUser;
		var login = user.LoginName;
		var password = user.Password;

		// Credentials are read on every attempt, so changes to the user apply to the next retry.
		return Task.FromResult<ServerConnectionInfo>(new ServerConnectionInfo(login, password, ConnectionReportFactory.Instance));
	}
}
