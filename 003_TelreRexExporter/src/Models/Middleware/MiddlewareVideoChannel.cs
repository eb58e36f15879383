using System.Text.Json.Serialization;

namespace TelreRex.Exporter.Models.Middleware;

/// <summary>
/// Rights for one camera, matched by Index. Flags missing from the JSON deserialize as false, so an
/// absent right reads as denied; unattributed names bind by the serializer's naming policy.
/// </summary>
public class MiddlewareVideoChannel
{
    /// <summary>
    /// Индекс камеры
    /// </summary>
    public int Index { get; set; }
    
    /// <summary>
    /// Доступ к просмотру потока
    /// </summary>
    public bool Read { get; set; }

    /// <summary>
    /// Доступ на управление
    /// </summary>
    public bool Edit { get; set; }
    
    /// <summary>
    /// Доступ к просмотру архива
    /// </summary>
    [JsonPropertyName("archive_read")]
    public bool ArchiveRead { get; set; }

    /// <summary>
    /// Доступ к PTZ-управлению
    /// </summary>
    [JsonPropertyName("ptz_control")]
    public bool PtzControl { get; set; }
    
    /// <summary>
    /// Доступ к просмотру аудиопотока
    /// </summary>
    [JsonPropertyName("audio_read")]
    public bool AudioRead { get; set; }
    
    /// <summary>
    /// Доступ к аудио архива
    /// </summary>
    [JsonPropertyName("audio_archive_read")]
    public bool AudioArchiveRead { get; set; }
}
