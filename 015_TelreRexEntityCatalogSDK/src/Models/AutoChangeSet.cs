using System.Text.Json.Serialization;
using TelreRex.EntityCatalog.SDK.Serialization;

// ReSharper disable once CheckNamespace
namespace TelreRex.EntityCatalog.SDK.Models;

/// <summary>
/// Набор данных об изменениях в сущности-автомобиле.
/// </summary>
/// <param name="Number">Новый государственный номер сущности-автомобиля.</param>
/// <param name="Country">Новая страна регистрации сущности-автомобиля.</param>
/// <param name="Model">Новая модель сущности-автомобиля. Если отсутствует, то изменения сохранены не будут.</param>
/// <param name="Color">Новый цвет сущности-автомобиля. Если отсутствует, то изменения сохранены не будут.</param>
/// <param name="Owner">Новый владелец сущности-автомобиля.</param>
/// <param name="PhotoContentType">Тип фотографии сущности-автомобиля.</param>
/// <param name="PhotoSizeInBytes">Размер фотографии сущности-автомобиля в байтах.</param>
/// <param name="PhotoDownloadUrl">Ссылка на фотографию сущности-автомобиля.</param>
/// <param name="GroupIds">Новые группы сущности-автомобиля. Если указано, то предыдущие группы будут затёрты новыми.</param>
[JsonConverter(typeof(AutoChangeSetJsonConverter))]
public sealed record AutoChangeSet(
    string? Number = null,
    CountryResponse? Country = null,
    AutoModelResponse? Model = null,
    AutoColorResponse? Color = null,
    AutoPersonResponse? Owner = null,
    string? PhotoContentType = null,
    int? PhotoSizeInBytes = null,
    string? PhotoDownloadUrl = null,
    IReadOnlyCollection<Guid>? GroupIds = null)
{
    /// <summary>
    /// Признак, указывающий, нужно ли произвести обновление данных о модели новым значением.
    /// </summary>
    [JsonIgnore]
    public bool ModelChanged { get; init; } = Model is not null;

    /// <summary>
    /// Признак, указывающий, нужно ли произвести обновление данных о цвете новым значением.
    /// </summary>
    [JsonIgnore]
    public bool ColorChanged { get; init; } = Color is not null;
}
