namespace TelreRex.Client.SDK;

/// <summary>
/// A server that a discovery found (or an enterprise server listed).
/// </summary>
public class DiscoveredServer
{
    public string Uuid { get; set; }

    public string Name { get; set; }

    public Marker Marker { get; set; }

    public Marker UniqueMarker { get; set; }
}
