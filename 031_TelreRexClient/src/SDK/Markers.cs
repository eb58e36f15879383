namespace TelreRex.Client.SDK;

/// <summary>
/// The sources of the client's own events in the events log, which are no server.
/// </summary>
public static class Markers
{
    public static Marker System { get; } = Marker.ForServer("client", "system");

    public static Marker DisplayLog { get; } = Marker.ForServer("client", "display");

    public static Marker AuthenticationService { get; } = Marker.ForServer("client", "authentication");
}
