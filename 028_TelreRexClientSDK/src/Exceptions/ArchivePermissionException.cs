namespace TelreRex.Client.SDK.Exceptions;

/// <summary>
/// The user may not read the server's archive.
/// </summary>
public class ArchivePermissionException(Marker marker) : PermissionException(marker, $"Нет права просмотра архива сервера {marker}");
