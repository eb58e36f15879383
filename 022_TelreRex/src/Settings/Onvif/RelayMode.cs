namespace TelreRex.Settings.Onvif
{
	/// <summary>
	/// Relay mode: Bistable (0) or Monostable (1).
	/// </summary>
	public enum RelayMode
	{
		Bistable,
		Monostable
	}
}
