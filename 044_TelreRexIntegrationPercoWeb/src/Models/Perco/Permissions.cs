/*
 * Records that System.Text.Json fills from Perco-Web permission and car JSON.
 */
using System.Text.Json.Serialization;

namespace TelreRex.Integrations.PercoWeb.Models.Perco;


public record UsersStaffListGET;

public record UsersVisitorListGET;

public record Car(
    [property: JsonPropertyName("id")] uint Id,
    [property: JsonPropertyName("number")] string Number,
    [property: JsonPropertyName("model")] string Model
);

/// <summary>
/// The dotted keys bind to empty records, so a property is null when its key is absent from the
/// JSON.
/// </summary>
public record Permissions(
    [property: JsonPropertyName("Users.Staff.List.GET")] UsersStaffListGET UsersStaffListGet,
    [property: JsonPropertyName("Users.Visitor.List.GET")] UsersVisitorListGET UsersVisitorListGet
);
