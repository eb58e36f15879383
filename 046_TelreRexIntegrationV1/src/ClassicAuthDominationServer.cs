using System.Diagnostics.CodeAnalysis;
using System.Net;
using TelreRex.Client.SDK;

namespace TelreRex.IntegrationV1;

/// <summary>
/// Connection that logs in to the server itself with the user's login and password; the server's
/// own users and rights apply.
/// </summary>
public sealed class ClassicAuthDominationServer(Marker marker, ICurrentUser currentUser, IServerReporter serverReporter)
	: DominationServer(marker, currentUser, serverReporter)
{
	private protected override bool TryCreateImplementation(ServerConnectionInfo info, string host, ushort port,
		ConnectionErrors connectionErrors, [NotNullWhen(true)] out TelreRexServer? server,
		[NotNullWhen(false)] out IConnectionReport? connectionReport)
	{
		server = new DirectConnectedServer(host, port, new NetworkCredential(info.Login, info.Password));
		connectionReport = null;
		return true;
	}
}
