namespace TelreRex.Client.SDK;

/// <summary>
/// Collects connection and factory failures so callers can see what went wrong.
/// </summary>
public interface IServerReporter {
    /// <summary>
    /// The most recent error, or null if there is none.
    /// </summary>
    IErrorDescriptor? LastError { get; }

    void OnSecondaryNetworkAdapterError(IServer sender, Exception ex);
    void OnSettingsChanged(IServer server);
    void OnConnectionLost(IServer server, Exception exception);

    // Фабрики
    void RestrictedByEnterprise(Marker marker);

    /// <summary>
    /// Если маркер имел некорректный формат
    /// </summary>
    void InvalidMarker(Marker marker);
    /// <summary>
    /// Если такой сервер не найден
    /// </summary>
    void UnknownServerType(Marker marker);
    /// <summary>
    /// Takes the server instance and not a marker, so it is reported after the server exists.
    /// </summary>
    void EnterpriseError(IServer server, Exception exception);
    void UnknownError(Marker marker, Exception exception);
}
