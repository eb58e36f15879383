/*
 * Manages a server's users: a read-only observable user list, adding users, copying security
 * settings between named users, and the maximum access level. It is disposable.
 */
using TelreRex.Configurator.SDK.Models.Servers;
using TelreRex.Enterprise.Domain.Shared.Security;
using System.Collections.ObjectModel;

namespace TelreRex.Configurator.SDK.Models;

public interface IUsersManagement : IDisposable
{
    ReadOnlyObservableCollection<IUserDescriptor> Users { get; }
    void AddUser(NewUserSettings newUser);

    Task CopySecuritySettingsAsync(string targetName, string sourceName, Action<string> trace, bool suppressReconnection, CancellationToken cancellationToken);
    AccessLevel MaxUserAccessLevel { get; }
}
