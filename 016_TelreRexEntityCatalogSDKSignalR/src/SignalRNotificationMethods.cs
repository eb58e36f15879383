/*
 * Holds the hub method names the notification client subscribes to; each value must match the
 * method name the server sends, or the matching event never fires.
 */
namespace TelreRex.EntityCatalog.SDK.SignalR;

/// <summary>
/// Stable client-method names emitted by the EntityCatalog notification hub.
/// </summary>
public static class SignalRNotificationMethods
{
    /// <summary>
    /// The 23 names cover seven entity kinds with Created, Updated and Deleted each, plus two
    /// metadata changes, and each value equals its constant's name.
    /// </summary>
    public const string PersonCreated = "PersonCreated";
    public const string PersonUpdated = "PersonUpdated";
    public const string PersonDeleted = "PersonDeleted";
    public const string AutoCreated = "AutoCreated";
    public const string AutoUpdated = "AutoUpdated";
    public const string AutoDeleted = "AutoDeleted";
    public const string GroupCreated = "GroupCreated";
    public const string GroupUpdated = "GroupUpdated";
    public const string GroupDeleted = "GroupDeleted";
    public const string AutoModelCreated = "AutoModelCreated";
    public const string AutoModelUpdated = "AutoModelUpdated";
    public const string AutoModelDeleted = "AutoModelDeleted";
    public const string AutoColorCreated = "AutoColorCreated";
    public const string AutoColorUpdated = "AutoColorUpdated";
    public const string AutoColorDeleted = "AutoColorDeleted";
    public const string PositionCreated = "PositionCreated";
    public const string PositionUpdated = "PositionUpdated";
    public const string PositionDeleted = "PositionDeleted";
    public const string DivisionCreated = "DivisionCreated";
    public const string DivisionUpdated = "DivisionUpdated";
    public const string DivisionDeleted = "DivisionDeleted";
    /// <summary>
    /// Metadata uses a single Upserted name rather than separate Created and Updated names, so one
    /// event covers both cases.
    /// </summary>
    public const string EntityMetadataUpserted = "EntityMetadataUpserted";
    public const string EntityMetadataDeleted = "EntityMetadataDeleted";
}
