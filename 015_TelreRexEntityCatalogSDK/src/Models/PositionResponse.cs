namespace TelreRex.EntityCatalog.SDK.Models;

/// <summary>
/// Position response.
/// </summary>
/// <param name="Id">
/// Position identifier.
/// </param>
/// <param name="Name">
/// Position name.
/// </param>
public sealed record PositionResponse( Guid Id, string Name );
