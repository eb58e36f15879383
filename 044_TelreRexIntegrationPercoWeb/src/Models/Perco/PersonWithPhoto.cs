using System.Text.Json.Serialization;

namespace TelreRex.Integrations.PercoWeb.Models.Perco;

/// <summary>
/// Данные поползователя с фотографией
/// </summary>
/// <param name="Id">Код пользователя</param>
/// <param name="Name">Имя</param>
/// <param name="PhotoBase64">Фотография полтзователя в Base64</param>
public record PersonWithPhoto(
    [property:JsonPropertyName("id"          )] uint   Id,
    [property:JsonPropertyName("name"        )] string Name,
    [property:JsonPropertyName("photo_base64")] byte[] PhotoBase64);
