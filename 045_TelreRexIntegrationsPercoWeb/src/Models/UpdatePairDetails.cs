namespace TelreRex.Integrations.PercoWeb.Models;

/// <summary>
/// The binding to replace and the binding that replaces it.
/// </summary>
public record UpdatePairDetails(Pair OldPair, Pair NewPair);
