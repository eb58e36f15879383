/*
 * Sorts server states into temporary and permanent disconnection causes; any state not listed here
 * gives false from both methods.
 */
namespace TelreRex.Configurator.SDK.Models.Servers;

public static class ServerStateHelper
{
	public static bool IsDisconnectedWithTemporaryErrors(this ServerState state)
	{
		// Disconnected and a reached connection limit count as temporary.
		return state == ServerState.Disconnected || state == ServerState.ConnectionsLimitReached;
	}

	public static bool IsDisconnectedWithPermanentErrors(this ServerState state)
	{
		switch (state)
		{
			case ServerState.BadAuthorization:
			case ServerState.InvalidVersion:
			case ServerState.InvalidConfig:
				return true;
		}
		return false;
	}
}
