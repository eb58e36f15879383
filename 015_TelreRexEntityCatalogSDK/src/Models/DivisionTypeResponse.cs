/*
 * Names a division type by Id; DivisionResponse embeds one as its Type.
 */
namespace TelreRex.EntityCatalog.SDK.Models;

public sealed record DivisionTypeResponse(
    Guid Id,
    string Name);
