namespace TelreRex.Client.SDK.Exceptions;

/// <summary>
/// The user may not connect to the server.
/// </summary>
public class ConnectPermissionException(Marker marker) : PermissionException(marker, $"Нет права подключения к серверу {marker}");
