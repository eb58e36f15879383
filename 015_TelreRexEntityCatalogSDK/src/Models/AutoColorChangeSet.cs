/*
 * Record pairing an optional name and value, both null by default.
 */
namespace TelreRex.EntityCatalog.SDK.Models;

public sealed record AutoColorChangeSet(string? Name = null, string? Value = null);
