namespace TelreRex.Client.SDK.Exceptions;

/// <summary>
/// The user may not make the server write its buffered records to its disks.
/// </summary>
public class FlushStoragePermissionException(Marker marker) : PermissionException(marker, $"Нет права сохранить записи сервера на диск {marker}");
