/*
 * Immutable connection parameters; host and password must not be null, and the port is not
 * range-checked.
 */
namespace TelreRex.Configurator.SDK.Models.Servers;

public class ServerConnectionParams
{
	public string Host { get; }

	public uint Port { get; }

	public string Password { get; }

	public ServerConnectionParams(string host, uint port, string password)
	{
		Host = host ?? throw new ArgumentNullException(nameof(host));
		Password = password ?? throw new ArgumentNullException(nameof(password));
		Port = port;
	}
}
