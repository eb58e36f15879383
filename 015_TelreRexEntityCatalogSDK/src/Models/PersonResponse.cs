namespace TelreRex.EntityCatalog.SDK.Models;

/// <summary>
/// Person response.
/// </summary>
/// <param name="Id">
/// Person identifier.
/// </param>
/// <param name="LastName">
/// Last name.
/// </param>
/// <param name="FirstName">
/// First name.
/// </param>
/// <param name="Patronymic">
/// Patronymic.
/// </param>
/// <param name="Gender">
/// Gender of the person.
/// </param>
/// <param name="OriginalPhotoContentType">
/// Content type of the original photo.
/// </param>
/// <param name="OriginalPhotoSizeInBytes">
/// Size of the original photo.
/// </param>
/// <param name="OriginalPhotoDownloadUrl">
/// Download URL of the original photo.
/// </param>
/// <param name="DisplayPhotoContentType">
/// Content type of the display photo.
/// </param>
/// <param name="DisplayPhotoSizeInBytes">
/// Size of the display photo.
/// </param>
/// <param name="DisplayPhotoDownloadUrl">
/// Download URL of the display photo.
/// </param>
/// <param name="CreatedAtUtc">
/// Created time. Represented with UTC time.
/// </param>
/// <param name="UpdatedAtUtc">
/// LastUpdate time. Represented with UTC time.
/// </param>
/// <param name="BirthDate">
/// Birth date.
/// </param>
/// <param name="Position">
/// Current position.
/// </param>
/// <param name="Division">
/// Current division.
/// </param>
public sealed record PersonResponse(
  Guid Id,
  string LastName,
  string FirstName,
  string Patronymic,
  PersonGender Gender,
  string OriginalPhotoContentType,
  int OriginalPhotoSizeInBytes,
  string OriginalPhotoDownloadUrl,
  string DisplayPhotoContentType,
  int DisplayPhotoSizeInBytes,
  string DisplayPhotoDownloadUrl,
  DateTimeOffset CreatedAtUtc,
  DateTimeOffset UpdatedAtUtc,
  DateOnly? BirthDate = null,
  PositionResponse? Position = null,
  DivisionResponse? Division = null ) {
  /// <summary>
  /// Groups of the person.
  /// </summary>
  public IReadOnlyCollection<GroupResponse> Groups { get; init; } = [];
}
