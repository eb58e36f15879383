namespace TelreRex.EntityCatalog.SDK.Models;

/// <summary>
/// Create position request.
/// </summary>
/// <param name="Name">
/// Position name. Required.
/// </param>
public sealed record CreatePositionRequest( string Name );
