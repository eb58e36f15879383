// Stand-in for SharpDX.DirectInput's DeviceInstance: one attached device, as an enumeration lists it.
namespace SharpDX.DirectInput;

public class DeviceInstance
{
    public Guid InstanceGuid { get; init; }

    public string InstanceName { get; init; } = string.Empty;
}
