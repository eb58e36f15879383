// Stand-in for SharpDX.DirectInput's DeviceClass: the kind of device an enumeration asks for.
namespace SharpDX.DirectInput;

public enum DeviceClass
{
    GameControl,
}
