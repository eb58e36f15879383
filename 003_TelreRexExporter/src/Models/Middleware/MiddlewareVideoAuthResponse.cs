using System.Text.Json.Serialization;

namespace TelreRex.Exporter.Models.Middleware;

/// <summary>
/// Rights for one server. Top-level flags apply to the whole server; Channels lists per-camera
/// rights. Channels defaults to an empty array, so a reply without it reads as no channel entries,
/// not null.
/// </summary>
public class MiddlewareVideoAuthResponse
{
    /// <summary>
    /// Inn has no JSON name attribute and stays null when absent.
    /// </summary>
    public string? Inn { get; set; }
    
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
    /// Доступ к управлению архивом
    /// </summary>
    [JsonPropertyName("archive_control")]
    public bool ArchiveControl { get; set; }
    
    /// <summary>
    /// Доступ к чтению событийного лога
    /// </summary>
    [JsonPropertyName("log_read")]
    public bool LogRead { get; set; }
    
    /// <summary>
    /// Доступ к просмотру событийного лога архива
    /// </summary>
    [JsonPropertyName("log_archive_read")]
    public bool LogArchiveRead { get; set; }
    
    /// <summary>
    /// Доступ к управлению событиями
    /// </summary>
    [JsonPropertyName("events_edit")]
    public bool EventsEdit { get; set; }
    
    /// <summary>
    /// Привилегии каналов
    /// </summary>
    public MiddlewareVideoChannel[] Channels { get; set; } = [];
}
