using System.Text.Json.Serialization;
using TelreRex.EntityCatalog.SDK.Serialization;

// ReSharper disable once CheckNamespace
namespace TelreRex.EntityCatalog.SDK.Models;

/// <summary>
/// Набор данных об изменениях в сущности-человеке.
/// </summary>
/// <param name="LastName">Новая фамилия сущности-человека.</param>
/// <param name="FirstName">Новое имя сущности-человека.</param>
/// <param name="Patronymic">Новое отчество сущности-человека.</param>
/// <param name="GroupIds">Новые группы сущности-человека. Если задано значение, отличное от null и от <see cref="PersonChangeSet.GroupIds"/>, то старые группы будут затёрты новыми.</param>
/// <param name="OriginalPhotoContentType">Тип изображения в оригинальном разрешении.</param>
/// <param name="OriginalPhotoSizeInBytes">Размер в байтах изображения в оригинальном разрешении.</param>
/// <param name="OriginalPhotoDownloadUrl">Ссылка для скачивания изображения в оригинальном разрешении.</param>
/// <param name="DisplayPhotoContentType">Тип изображения, уменьшенного для отображения в графическом интерфейсе.</param>
/// <param name="DisplayPhotoSizeInBytes">Размер в байтах изображения, уменьшенного для отображения в графическом интерфейсе.</param>
/// <param name="DisplayPhotoDownloadUrl">Ссылка для скачивания изображения, уменьшенного для отображения в графическом интерфейсе.</param>
/// <param name="Gender">Пол сущности-человека.</param>
/// <param name="BirthDate">День рождения сущности-человека или null, если поменять его нельзя.</param>
/// <param name="Position">Должность сущности-человека или null, если поменять её нельзя.</param>
/// <param name="Division">Подразделение сущности-человека или null, если поменять её нельзя.</param>
[JsonConverter(typeof(PersonChangeSetJsonConverter))]
public sealed record PersonChangeSet(
    string? LastName = null,
    string? FirstName = null,
    string? Patronymic = null,
    PersonGender? Gender = null,
    string? OriginalPhotoContentType = null,
    int? OriginalPhotoSizeInBytes = null,
    string? OriginalPhotoDownloadUrl = null,
    string? DisplayPhotoContentType = null,
    int? DisplayPhotoSizeInBytes = null,
    string? DisplayPhotoDownloadUrl = null,
    DateOnly? BirthDate = null,
    IReadOnlyCollection<Guid>? GroupIds = null,
    PositionResponse? Position = null,
    DivisionResponse? Division = null)
{
    /// <summary>
    /// Признак, указывающий, нужно ли произвести обновление данных о должности новым значением.
    /// </summary>
    [JsonIgnore]
    public bool PositionChanged { get; init; } = Position is not null;

    /// <summary>
    /// Признак, указывающий, нужно ли произвести обновление данных о подразделении новым значением.
    /// </summary>
    [JsonIgnore]
    public bool DivisionChanged { get; init; } = Division is not null;
}
