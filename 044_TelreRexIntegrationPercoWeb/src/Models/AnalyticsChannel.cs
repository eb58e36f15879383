/*
 * Immutable pairing of a channel index with its name and enabled flag.
 */
namespace TelreRex.Integrations.PercoWeb.Models;

public record AnalyticsChannel(uint Index, string Name, bool IsEnable);
