namespace TelreRex.Configurator.SDK.Models;

/// <summary>
/// A server user shown in the user list.
/// </summary>
public interface IUserDescriptor
{
    string Name { get; }
    bool IsEmbeddedUser { get; }
    bool IsRoot { get; }

    IUserSettings GetUserSettings();
    /// <summary>
    /// Returns void despite its Async name, so the caller cannot await it or see errors.
    /// </summary>
    void RemoveUserAsync(CancellationToken cancellationToken);

    /// <summary>
    /// Closes the servers that were opened for this user.
    /// </summary>
    void CloseAssociatedServers();
}
