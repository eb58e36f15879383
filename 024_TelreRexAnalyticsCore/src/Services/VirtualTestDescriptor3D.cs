namespace TelreRex.Analytics.Core.Services;

/// <summary>
/// Adds a settable Depth value to the base test descriptor.
/// </summary>
public class VirtualTestDescriptor3D : VirtualTestDescriptor
{
    public float Depth { get; set; }
}
