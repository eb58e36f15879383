/*
 * Declares access to the PERCo-Web server: authentication, and reads of persons with photos,
 * verify points, a user's cars and a device schema. The token state is shared through
 * CurrentToken, and WaitForAuthenticationAsync lets a caller await a token instead of reading it
 * directly. Every read takes an IPercoWebServerConnectionReporter for connection, request and
 * unauthorized errors.
 */
using TelreRex.Integrations.PercoWeb.Interfaces.Reporters;
using TelreRex.Integrations.PercoWeb.Models.Perco;

namespace TelreRex.Integrations.PercoWeb.Interfaces;

public interface IPercoWebSdkService
{
    /// <summary>
    /// A synchronous read of the token currently held. It does not wait for authentication to
    /// finish.
    /// </summary>
    string CurrentToken { get; }

    Task<string> WaitForAuthenticationAsync(CancellationToken cancellationToken);

    /// <summary>
    /// The bool result tells the caller whether authentication succeeded. Failure details go to the
    /// reporter.
    /// </summary>
    Task<bool> AuthAsync(
        IPercoWebServerConnectionReporter percoWebServerConnectionReporter,
        CancellationToken cancellationToken);

    /// <summary>
    /// Persons are streamed as an IAsyncEnumerable, so a caller can process them one by one and
    /// stop early. The cancellation token can end the sequence.
    /// </summary>
    IAsyncEnumerable<PersonWithPhoto> GetPersonsAsync(
        IPercoWebServerConnectionReporter percoWebServerConnectionReporter,
        CancellationToken cancellationToken);

    Task<IReadOnlyList<VerifyPoint>> GetVerifyPointsAsync(
        IPercoWebServerConnectionReporter percoWebServerConnectionReporter,
        CancellationToken cancellationToken);

    /// <summary>
    /// Returns a separate VerifyPointInternal model, distinct from the VerifyPoint list above.
    /// </summary>
    Task<IReadOnlyList<VerifyPointInternal>> GetVerifyPointsInternalAsync(
        IPercoWebServerConnectionReporter percoWebServerConnectionReporter,
        CancellationToken cancellationToken);

    Task<IReadOnlyList<Car>> GetCarsAsync(
        uint userId,
        IPercoWebServerConnectionReporter percoWebServerConnectionReporter,
        CancellationToken cancellationToken);

    /// <summary>
    /// A nullable result, so a device with no schema comes back as null.
    /// </summary>
    Task<DeviceSchema?> GetDeviceSchemaAsync(
        uint deviceId,
        IPercoWebServerConnectionReporter percoWebServerConnectionReporter,
        CancellationToken cancellationToken);
}
