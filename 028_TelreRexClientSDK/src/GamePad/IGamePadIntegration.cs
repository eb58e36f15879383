/*
 * Lists connected gamepads, finds one by device Guid, and connects a joystick with a tick period
 * of 50 ms by default; null means none.
 */
namespace TelreRex.Client.SDK.GamePad;

public interface IGamePadIntegration : IDisposable {
    IReadOnlyList<IGamePadMarker> GetConnectedDevices();
    IGamePadMarker? FindByDeviceId(Guid deviceID);
    IJoystick? ConnectJoystick(IGamePadMarker marker, int tickPeriodMs = 50);
    bool DebugGamePadMode { get; set; }
}
