namespace TelreRex.Client.SDK;

/// <summary>
/// Timestamp has an unspecified kind, so do not treat it as UTC or local without a conversion.
/// </summary>
public interface IServerEvent {
    /// <summary>
    /// Источник
    /// </summary>
    Marker Source { get; }
    /// <summary>
    /// Время регистрации события
    /// DateTimeKind = DateTimeKind.Unspecified
    /// </summary>
    DateTime Timestamp { get; }
}
