/*
 * Defines the calls to the Perco web server: authenticating, streaming persons with photos, and
 * fetching verify points, a user's cars and a device schema, which may be null. Every call reports
 * connection problems through the given reporter and takes a cancellation token. Persons arrive as
 * an async stream, so callers can process them without loading them all at once.
 */
using TelreRex.Integration.PercoWeb.Models.Perco;
using TelreRex.Integration.PercoWeb.Interfaces.Reporters;

namespace TelreRex.Integration.PercoWeb.Interfaces;

public interface IPercoWebSdkService
{
    Task<bool> AuthAsync(
        IPercoWebServerConnectionReporter percoWebServerConnectionErrors,
        CancellationToken cancellationToken);

    IAsyncEnumerable<PersonWithPhoto> GetPersonsAsync(
        IPercoWebServerConnectionReporter percoWebServerConnectionReporter,
        CancellationToken cancellationToken);

    Task<IReadOnlyList<VerifyPoint>> GetVerifyPointsAsync(
        IPercoWebServerConnectionReporter percoWebServerConnectionErrors,
        CancellationToken cancellationToken);

    Task<IReadOnlyList<Car>> GetCarsAsync(
        uint userId,
        IPercoWebServerConnectionReporter percoWebServerConnectionErrors,
        CancellationToken cancellationToken);

    Task<DeviceSchema?> GetDeviceSchemaAsync(
        uint deviceId,
        IPercoWebServerConnectionReporter percoWebServerConnectionReporter,
        CancellationToken cancellationToken);
}
