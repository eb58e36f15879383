using System.ComponentModel;
using TelreRex.Client.SDK.GamePad;

namespace TelreRex.Client.GamePad;

/// <summary>
/// The client's game controller: the selected joystick and whether it may move the focus between cells.
/// </summary>
public interface IGamePadService : INotifyPropertyChanged, IDisposable
{
	IJoystick SelectedJoystick { get; }

	bool AllowFocusControl { get; set; }

	bool GamePadDebugMode { get; set; }

	bool UseDifferentZoomAxis { get; set; }

	IReadOnlyList<IGamePadMarker> GetDevices();

	void ConnectDevice(IGamePadMarker marker);

	void DisconnectCurrentDevice();
}
