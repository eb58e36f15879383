namespace TelreRex.Configurator.SDK.Services;

/// <summary>
/// A channel by its server's host and port and its index there; equal when all three are.
/// </summary>
public record ChannelMarker(string Host, uint Port, int Index);
