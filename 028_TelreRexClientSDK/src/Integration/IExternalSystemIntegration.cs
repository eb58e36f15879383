/*
 * Disposable external system integration, initialized asynchronously with a cancellation token.
 */
namespace TelreRex.Client.SDK.Integration;

public interface IExternalSystemIntegration : IDisposable {
    Task InitAsync(CancellationToken cancellationToken);
}
