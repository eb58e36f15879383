/*
 * Connected joystick. It exposes identity, button and slider counts, a Tick event, and press and
 * release events that carry the button number. It offers per-button state queries and three-axis
 * integer vectors for position and rotation, their centers and inaccuracies, and velocities,
 * accelerations, torque and force. GetMarker returns the IGamePadMarker type that
 * IGamePadIntegration connects from.
 */
namespace TelreRex.Client.SDK.GamePad;

public interface IJoystick : IDisposable {
    Guid Id { get; }
    string Name { get; }
    int ButtonsCount { get; }
    int SlidersCount { get; }

    event EventHandler? Tick;
    event EventHandler<int>? ButtonPressed;
    event EventHandler<int>? ButtonReleased;

    bool IsButtonPressed(int buttonNumber);
    bool IsButtonReleased(int buttonNumber);

    IGamePadMarker GetMarker();

    IntVector3 Position { get; }
    IntVector3 Rotation { get; }
    IntVector3 CenterPosition { get; }
    IntVector3 CenterRotation { get; }
    IntVector3 InaccuracyPosition { get; }
    IntVector3 InaccuracyRotation { get; }
    IntVector3 AngularAcceleration { get; }
    IntVector3 AngularVelocity { get; }
    IntVector3 Acceleration { get; }
    IntVector3 Velocity { get; }
    IntVector3 Torque { get; }
    IntVector3 Force { get; }
    bool UseDifferentZoomAxis { get; set; }
}
