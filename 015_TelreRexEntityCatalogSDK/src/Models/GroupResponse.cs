/*
 * Mirrors CreateGroupRequest's name and color, adding the group's Guid Id.
 */
namespace TelreRex.EntityCatalog.SDK.Models;

public sealed record GroupResponse(
    Guid Id,
    string Name,
    string Color);
