using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

public interface IServerConnectorFactory
{
	/// <summary>
	/// Called once for each server added to the manager.
	/// </summary>
	IServerConnector CreateServerConnector(IServer server);
}
