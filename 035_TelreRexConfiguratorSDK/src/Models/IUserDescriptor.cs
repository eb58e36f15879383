/*
 * Describes a user by name and flags, and offers settings, async removal and closing associated
 * servers.
 */
namespace TelreRex.Configurator.SDK.Models;

public interface IUserDescriptor
{
    string Name { get; }
    bool IsEmbeddedUser { get; }
    bool IsRoot { get; }

    IUserSettings GetUserSettings();
    Task RemoveUserAsync(CancellationToken cancellationToken);

    void CloseAssociatedServers();
}
