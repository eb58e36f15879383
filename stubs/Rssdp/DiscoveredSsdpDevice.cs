// Stand-in for Rssdp's DiscoveredSsdpDevice: one answer to an SSDP search.
namespace Rssdp;

public sealed class DiscoveredSsdpDevice
{
    /// <summary>
    /// The search target the device answered for (its ST header), e.g. upnp:rootdevice.
    /// </summary>
    public string NotificationType { get; init; } = "";

    public string Usn { get; init; } = "";

    public Uri DescriptionLocation { get; init; } = null!;

    public TimeSpan CacheLifetime { get; init; }
}
