/*
 * Initializes integrations, then finds one by its integration type, returning null when none is
 * found.
 */
namespace TelreRex.Client.SDK.Integration;

public interface IIntegrationsManager : IDisposable {
    Task InitAsync(CancellationToken cancellationToken);
    Task<T?> TryFindIntegrationAsync<T>() where T : IExternalSystemIntegration;
}
