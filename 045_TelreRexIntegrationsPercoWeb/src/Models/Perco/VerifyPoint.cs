/*
 * Immutable record that pairs a verification point's numeric Id with its Name.
 */
namespace TelreRex.Integrations.PercoWeb.Models.Perco;

public record VerifyPoint(uint Id, string Name);
