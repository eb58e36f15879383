/*
 * Input for creating a person; birth date, group ids and position default to null when omitted.
 */
namespace TelreRex.EntityCatalog.SDK.Models;

public sealed record CreatePersonRequest(
    string LastName,
    string FirstName,
    string Patronymic,
    PersonGender Gender,
    UploadFile Photo,
    DateOnly? BirthDate = null,
    IReadOnlyCollection<Guid>? GroupIds = null,
    Guid? PositionId = null);
