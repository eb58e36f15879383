// Stand-in for SharpDX.DirectInput's device properties: those set before a device is acquired.
namespace SharpDX.DirectInput;

public class DeviceProperties
{
    /// <summary>
    /// How many input events the device keeps between reads.
    /// </summary>
    public int BufferSize { get; set; }
}
