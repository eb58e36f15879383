namespace TelreRex.Client.SDK.Exceptions;

/// <summary>
/// The user may not change the server's settings.
/// </summary>
public class ConfigurePermissionException(Marker marker) : PermissionException(marker, $"Нет права настройки сервера {marker}");
