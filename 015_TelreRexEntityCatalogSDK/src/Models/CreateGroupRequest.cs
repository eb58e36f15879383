/*
 * Carries the name and color for creating a group; neither may be null.
 */
namespace TelreRex.EntityCatalog.SDK.Models;

public sealed record CreateGroupRequest(
    string Name,
    string Color);
