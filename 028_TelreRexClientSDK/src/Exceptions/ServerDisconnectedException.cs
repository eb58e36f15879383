namespace TelreRex.Client.SDK.Exceptions;

/// <summary>
/// The server has no connection, so the request was not sent.
/// </summary>
public class ServerDisconnectedException(Marker marker) : Exception($"Нет соединения с сервером {marker}")
{
    public Marker Marker { get; } = marker;
}
