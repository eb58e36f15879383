namespace TelreRex.Client.SDK.Exceptions;

/// <summary>
/// The user may not control the server's cameras and devices.
/// </summary>
public class ControlPermissionException(Marker marker) : PermissionException(marker, $"Нет права управления сервером {marker}");
