/*
 * Declares a canceled synchronization state, tagged with its own type name in JSON.
 */
using System.Text.Json.Serialization;

namespace TelreRex.Integrations.PercoWeb.Models;

[JsonDerivedType(typeof(CanceledSynchronization), nameof(CanceledSynchronization))]
public record CanceledSynchronization : SynchronizationState;
