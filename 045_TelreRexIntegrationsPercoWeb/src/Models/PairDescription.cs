namespace TelreRex.Integrations.PercoWeb.Models;

/// <summary>
/// A binding as shown to the settings editor, with the last error of its check, if any.
/// </summary>
public record PairDescription(uint VerifyPointId, uint ChannelIndex, string? Error);
