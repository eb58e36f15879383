using System;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Localization;

public interface IServerConnectorReporter
{
	/// <summary>
	/// Connection outcomes; each call reports one event for one server.
	/// </summary>
	void ServerConnected(IServer server);

	void ServerDisconnectedByUser(IServer server);

	void ServerDisconnectedByOtherReason(IServer server);
	
	void ConnectionTimeout();

	void UnexpectedConnectionError(Exception exception);

	void ServerFailedToConnect(IServer server, IConnectionReport report);
}
