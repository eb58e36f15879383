/*
 * Disposable subscription raising PermissionsChanged, with arguments typed by generic id and
 * permissions.
 */
using TelreRex.Enterprise.Domain.Shared;

namespace TelreRex.Client.SDK;

public interface IServerPermissionsSubscription<TId, TPermissions> : IDisposable {
    event Action<ServerPermissionsArgs<TId, TPermissions>> PermissionsChanged;
}
