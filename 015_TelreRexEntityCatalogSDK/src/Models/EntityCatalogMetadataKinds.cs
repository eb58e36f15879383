/*
 * Gives each metadata kind name one shared string constant, so callers spell kinds identically.
 */
namespace TelreRex.EntityCatalog.SDK.Models;

public static class EntityCatalogMetadataKinds
{
    public const string Person = "Person";
    public const string Auto = "Auto";
    public const string AutoModel = "AutoModel";
    public const string AutoColor = "AutoColor";
    public const string Position = "Position";
    public const string Division = "Division";

    /// <summary>
    /// Collects all six kind constants in declaration order for code that needs every kind at once.
    /// </summary>
    public static IReadOnlyCollection<string> All { get; } =
    [
        Person,
        Auto,
        AutoModel,
        AutoColor,
        Position,
        Division
    ];
}
