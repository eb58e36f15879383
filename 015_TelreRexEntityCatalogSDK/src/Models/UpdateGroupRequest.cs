/*
 * Both fields are optional and default to null, unlike CreateGroupRequest's required ones.
 */
namespace TelreRex.EntityCatalog.SDK.Models;

public sealed record UpdateGroupRequest(
    string? Name = null,
    string? Color = null);
