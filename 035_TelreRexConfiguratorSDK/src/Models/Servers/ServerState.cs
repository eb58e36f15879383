namespace TelreRex.Configurator.SDK.Models.Servers;

/// <summary>
/// Состояния подключения к серверу.
/// </summary>
public enum ServerState
{
    /// <summary>
    /// Connected is the only state in which the server can be used.
    /// </summary>
    Disconnected,
    Connecting,
    BadAuthorization,
    Connected,
    InvalidVersion,
    InvalidConfig,
    ConnectionsLimitReached
}
