/*
 * Read-only view of an analytics server: its address and pair descriptions, with no credentials.
 */
namespace TelreRex.Integrations.PercoWeb.Models;

public record AnalyticsServerDescription(Uri Uri, IReadOnlyList<PairDescription> Pairs);
