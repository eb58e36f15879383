// Stand-in for SharpDX.DirectInput's Capabilities: what a device has.
namespace SharpDX.DirectInput;

public class Capabilities
{
    public int ButtonCount { get; init; }
}
