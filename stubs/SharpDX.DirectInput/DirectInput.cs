// Stand-in for SharpDX.DirectInput's DirectInput: the entry to the game controllers. No controller
// can be attached here, so every enumeration is empty.
namespace SharpDX.DirectInput;

public class DirectInput : IDisposable
{
    public IList<DeviceInstance> GetDevices(DeviceClass deviceClass, DeviceEnumerationFlags flags)
    {
        return Array.Empty<DeviceInstance>();
    }

    public void Dispose()
    {
    }
}
