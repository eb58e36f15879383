/*
 * Record with one optional name, null by default, for position changes.
 */
namespace TelreRex.EntityCatalog.SDK.Models;

public sealed record PositionChangeSet(string? Name = null);
