using TelreRex.ptz;

namespace TelreRex.Configurator.SDK.Services;

public partial class PtzUserPreferencesManager
{
	/// <summary>
	/// Keeps the value for the channel and writes the whole table back into the session, which is
	/// saved at once.
	/// </summary>
	private void Set(ChannelMarker marker, PTZUserPreferences value,
		Dictionary<ChannelMarker, PTZUserPreferences> preferences, Action<PtzUserPreferencesRecord[]> store)
	{
		preferences[marker] = value;
		store(preferences
			.Select(pair => new PtzUserPreferencesRecord
			{
				Host = pair.Key.Host,
				Port = pair.Key.Port,
				Index = pair.Key.Index,
				PanTiltSpeed = pair.Value.PanTiltSpeed
			})
			.ToArray());
		_settingsStorage.Save();
	}
}
