/*
 * Extends HostSettings with a change-notifying mask that must not be null; every constructor
 * passes through the last one.
 */
namespace TelreRex.Configurator.SDK.Models.Servers;

public class HostSettingsWithMask : HostSettings
{
	private string _mask;

	public string Mask
	{
		get => _mask;
		set => SetProperty(ref _mask, value);
	}

	public HostSettingsWithMask(string ip, uint port, string mask)
		: this(ip, (uint?)port, mask)
	{
	}

	public HostSettingsWithMask(string ip, string mask)
		: this(ip, null, mask)
	{
	}

	/// <summary>
	/// Ip and Port are read once here, so later changes to hostSettings do not reach this object.
	/// </summary>
	public HostSettingsWithMask(HostSettings hostSettings, string mask)
		: this(hostSettings.Ip, hostSettings.Port, mask)
	{
	}

	public HostSettingsWithMask(string ip, uint? port, string mask)
		: base(ip, port)
	{
		Mask = mask ?? throw new ArgumentNullException(nameof(mask));
	}
}
