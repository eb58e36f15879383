namespace TelreRex.EntityCatalog.SDK.Models;

/// <summary>
/// Country
/// </summary>
public sealed record CountryResponse(
    string Code,
    string Alpha3,
    string Numeric,
    string Name
);
