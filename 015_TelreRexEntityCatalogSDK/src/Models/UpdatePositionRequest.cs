namespace TelreRex.EntityCatalog.SDK.Models;

/// <summary>
/// Update position request.
/// </summary>
/// <param name="Name">
/// New position name.
/// </param>
public sealed record UpdatePositionRequest( string? Name = null );
