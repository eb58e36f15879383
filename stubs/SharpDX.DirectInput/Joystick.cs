// Stand-in for SharpDX.DirectInput's Joystick: one game controller, opened by its instance id.
// Only an attached controller opens, and none is attached here.
namespace SharpDX.DirectInput;

public class Joystick : IDisposable
{
    public Joystick(DirectInput directInput, Guid deviceGuid)
    {
        Information = directInput.GetDevices(DeviceClass.GameControl, DeviceEnumerationFlags.AllDevices)
            .FirstOrDefault(device => device.InstanceGuid == deviceGuid)
            ?? throw new InvalidOperationException($"No game controller {deviceGuid} is attached.");
    }

    public DeviceInstance Information { get; }

    public Capabilities Capabilities { get; } = new();

    public DeviceProperties Properties { get; } = new();

    public void Acquire()
    {
    }

    /// <summary>
    /// The controller's reading; the stand-in has no device to read.
    /// </summary>
    public JoystickState GetCurrentState()
    {
        throw new InvalidOperationException($"Game controller {Information.InstanceGuid} is not attached.");
    }

    public void Dispose()
    {
    }
}
