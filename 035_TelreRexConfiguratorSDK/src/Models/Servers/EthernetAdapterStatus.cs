/*
 * Holds the connected, speed and DHCP flags of one network adapter; the reporter in
 * EthernetAdaptersStates writes them, and Clear resets all three.
 */
using Catel.Collections;

namespace TelreRex.Configurator.SDK.Models.Servers;

public class EthernetAdapterStatus : NotifyObject
{
	/// <summary>
	/// Mirrors this adapter's entry in the last array passed to ReportDHCPAddressReceiving.
	/// </summary>
	private bool _isDHCPAddressReceiving;
	private bool _isLowSpeed;
	private bool _isDisconnected;

	public bool IsDHCPAddressReceiving
	{
		get { return _isDHCPAddressReceiving; }
		set { SetProperty(ref _isDHCPAddressReceiving, value); }
	}

	public bool IsLowSpeed
	{
		get { return _isLowSpeed; }
		set { SetProperty(ref _isLowSpeed, value); }
	}

	public bool IsDisconnected
	{
		get { return _isDisconnected; }
		set { SetProperty(ref _isDisconnected, value); }
	}

	public EthernetAdapterStatus(int index)
	{
	}

	/// <summary>
	/// Сбрасывает флаги состояний.
	/// </summary>
	public void Clear()
	{
		IsDisconnected = false;
		IsLowSpeed = false;
		IsDHCPAddressReceiving = false;
	}
}
