/*
 * Result for one discovered server. ToString shows only the name and URI, leaving out the ID and
 * the ARM flag.
 */
#nullable disable

using System;

namespace TelreRex.Analytics.SDK;

public class DiscoveredServerInfo
{
    public string Name { get; set; }
    public string ServerID { get; set; }
    public Uri ServerUri { get; set; }
    public bool IsArm { get; set; }

    public override string ToString()
    {
        return $"Name: {Name}; ServerUri: {ServerUri}";
    }
}
