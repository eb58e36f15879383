// Stand-in for Rssdp's SsdpRootDevice: a root device read from its UPnP description document.
using System.Xml.Linq;

namespace Rssdp;

public sealed class SsdpRootDevice
{
    public SsdpRootDevice(Uri location, TimeSpan cacheLifetime, string deviceDescriptionXml)
    {
        Location = location;
        CacheLifetime = cacheLifetime;
        var device = XDocument.Parse(deviceDescriptionXml).Root?.Elements().FirstOrDefault(e => e.Name.LocalName == "device")
            ?? throw new FormatException("The description has no device element");
        ModelName = device.Elements().FirstOrDefault(e => e.Name.LocalName == "modelName")?.Value;
    }

    public Uri Location { get; }

    public TimeSpan CacheLifetime { get; }

    public string? ModelName { get; }
}
