/*
 * Exposes DirectInput game controllers to the client SDK. It lists connected devices as Marker
 * objects, finds one by instance Guid, and hands out a JoystickWrapper that polls the chosen
 * device. One DirectInput instance is created with the service and shared by every wrapper it
 * creates, and Dispose releases it.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;
using TelreRex.Client.SDK.GamePad;
using SharpDX.DirectInput;

namespace TelreRex.GamePad;

internal class GamePadService : IGamePadIntegration, IDisposable
{
    /// <summary>
    /// The instance property forwards to a static, so setting it on any service turns debug logging
    /// on or off for every JoystickWrapper.
    /// </summary>
    public bool DebugGamePadMode
    {
        get => DebugGamePadModeStatic;
        set => DebugGamePadModeStatic = value;
    }

    internal static bool DebugGamePadModeStatic { get; private set; }

    private readonly DirectInput _directInput = new DirectInput();
    private readonly ILogger _gamePadLogger;
    private readonly ILogger _debugGamePadLogger;

    public GamePadService(ILoggerFactory loggerFactory)
    {
        _gamePadLogger = loggerFactory.CreateLogger("GamePad");
        _debugGamePadLogger = loggerFactory.CreateLogger("!Debug_GamePad");
    }

    #region Implementation of IGamePadIntegration

    public IReadOnlyList<IGamePadMarker> GetConnectedDevices()
    {
        return GetGamePadsMarkers();
    }

    public IGamePadMarker FindByDeviceId(Guid deviceID)
    {
        // Devices are enumerated again on each call. The result is null when no device matches,
        // and SingleOrDefault throws when more than one device has the Guid.
        return GetGamePadsMarkers().SingleOrDefault(marker => marker.Id == deviceID);
    }

    public IJoystick ConnectJoystick(IGamePadMarker marker, int tickPeriodMs = 50)
    {
        // Each call creates a new wrapper that acquires the device and starts its own polling
        // task, and the caller must dispose it. A tickPeriodMs of 50 gives a 50 ms poll period.
        return new JoystickWrapper(marker, _directInput, _gamePadLogger, _debugGamePadLogger, TimeSpan.FromMilliseconds(tickPeriodMs));
    }
    #endregion
    
    private IReadOnlyList<Marker> GetGamePadsMarkers()
    {
        return _directInput.GetDevices(DeviceClass.GameControl, DeviceEnumerationFlags.AllDevices)
            .Select(x => new Marker(x.InstanceGuid, x.InstanceName)).ToArray();
    }

    public void Dispose()
    {
        _directInput.Dispose();
    }
}
