/*
 * Describes a division with its type; ParentId defaults to null when no parent is given.
 */
namespace TelreRex.EntityCatalog.SDK.Models;

public sealed record DivisionResponse(
    Guid Id,
    string Name,
    DivisionTypeResponse Type,
    Guid? ParentId = null);
