/*
 * Holds a change-notifying host address with an optional port; every constructor passes through
 * the last one, which rejects a null ip.
 */
namespace TelreRex.Configurator.SDK.Models.Servers;

public class HostSettings : NotifyObject
{
	private string _ip;
	private uint? _port;

	public string Ip
	{
		get => _ip;
		set => SetProperty(ref _ip, value);
	}

	public uint? Port
	{
		get => _port;
		set => SetProperty(ref _port, value);
	}

	public HostSettings(string ip)
		: this(ip, null)
	{
	}

	public HostSettings(string ip, uint port)
		: this(ip, (uint?)port)
	{
	}

	/// <summary>
	/// A null port means no port is set.
	/// </summary>
	public HostSettings(string ip, uint? port = null)
	{
		Ip = ip ?? throw new ArgumentNullException(nameof(ip));
		Port = port;
	}
}
