namespace TelreRex.Integrations.PercoWeb.Models;

/// <summary>
/// A verify point of the access-control server bound to the analytics channel that watches it.
/// </summary>
public record Pair(uint VerifyPointId, uint ChannelIndex)
{
    public PairDescription ToDescription(string? error = null) => new(VerifyPointId, ChannelIndex, error);
}
