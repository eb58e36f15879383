// Stand-in for SharpDX.DirectInput's DeviceEnumerationFlags: which devices an enumeration lists.
namespace SharpDX.DirectInput;

public enum DeviceEnumerationFlags
{
    AllDevices,
}
