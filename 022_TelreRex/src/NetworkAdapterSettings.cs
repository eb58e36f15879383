/*
 * Holds one network adapter's configuration: id, install state and MAC are fixed at construction,
 * and the address settings can be changed. Equals compares only the fields that count for the
 * adapter's state, skipping those a disabled adapter or DHCP leaves unused, while EqualsStrict
 * compares every field except Id and Mac; strings go through SettingsSnapshot's string comparison.
 */
using System.Diagnostics.CodeAnalysis;

namespace TelreRex;

public class NetworkAdapterSettings
{
	public int Id { get; }

	public bool IsInstalled { get; }

	public string Mac { get; }

	public bool IsEnabled { get; set; }

	public string Ip { get; set; }

	public string Mask { get; set; }

	public bool IsDHCPEnabled { get; set; }

	public string Gateway { get; set; }

	public bool IsGatewaySupported { get; }

	public NetworkAdapterSettings(
		int id,
		bool isInstalled,
		string mac,
		bool isEnabled,
		string ip,
		string mask,
		bool isDHCPEnabled,
		bool isGatewaySupported,
		string gateway)
	{
		Id = id;
		IsInstalled = isInstalled;
		IsEnabled = isEnabled;
		Mac = mac;
		// Null address strings become empty, so Clone and the comparisons never pass null on.
		Ip = ip ?? string.Empty;
		Mask = mask ?? string.Empty;
		IsDHCPEnabled = isDHCPEnabled;
		IsGatewaySupported = isGatewaySupported;
		Gateway = gateway ?? string.Empty;
	}

	public NetworkAdapterSettings Clone() =>
		new NetworkAdapterSettings(Id, IsInstalled, Mac, IsEnabled, Ip, Mask, IsDHCPEnabled,
			IsGatewaySupported, Gateway);

	/// <summary>
	/// Checks run from coarse to fine: two uninstalled adapters are equal whatever else they hold;
	/// if either is disabled, the result is whether both are; if either uses DHCP, the result is
	/// whether both do. Only two static adapters reach the address checks. Example: both installed,
	/// enabled and on DHCP with different Ip values gives true.
	/// </summary>
	public bool Equals(NetworkAdapterSettings other)
	{
		if (!IsInstalled && !other.IsInstalled)
			return true;

		if (IsInstalled != other.IsInstalled)
			return false;

		if ((IsEnabled != other.IsEnabled) || (IsEnabled == false))
			return IsEnabled == other.IsEnabled;

		if (IsDHCPEnabled != other.IsDHCPEnabled || (IsDHCPEnabled == true))
			return IsDHCPEnabled == other.IsDHCPEnabled;

		if (IsGatewaySupported != other.IsGatewaySupported)
			return false;

		// Gateway counts only when it is supported; IsGatewaySupported is already known to match
		// here.
		return SettingsSnapshot<object, TelreRexServer>.AreStringSettingsEqual(Ip, other.Ip)
		       && SettingsSnapshot<object, TelreRexServer>.AreStringSettingsEqual(Mask, other.Mask)
		       && (!IsGatewaySupported
		           || SettingsSnapshot<object, TelreRexServer>.AreStringSettingsEqual(Gateway, other.Gateway));
	}

	public override bool Equals(object? obj)
	{
		if (obj is null)
			return false;
		if (ReferenceEquals(this, obj))
			return true;
		return obj is NetworkAdapterSettings settings && Equals(settings);
	}

	public bool EqualsStrict(NetworkAdapterSettings other) =>
		(IsInstalled == other.IsInstalled)
		&& (IsEnabled == other.IsEnabled)
		&& (IsDHCPEnabled == other.IsDHCPEnabled)
		&& (SettingsSnapshot<object, TelreRexServer>.AreStringSettingsEqual(Ip, other.Ip))
		&& (SettingsSnapshot<object, TelreRexServer>.AreStringSettingsEqual(Mask, other.Mask))
		&& (IsGatewaySupported == other.IsGatewaySupported)
		&& (SettingsSnapshot<object, TelreRexServer>.AreStringSettingsEqual(Gateway, other.Gateway));
}
