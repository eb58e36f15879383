namespace TelreRex.Enterprise.Domain.Shared.Security;

/// <summary>
/// Данные в события изменения разрешений на сервере
/// </summary>
/// <param name="ServerId">Идентификатор сервера, к которому относятся разрешения</param>
/// <param name="Permissions">Сами разрешения</param>
public sealed record VideoServerPermissionsChangedEventArgs(VideoServerId ServerId, ServerPermissions Permissions);
