/*
 * Defines the work done with analytics servers: listing a host's channels, creating a synchronizer
 * that may be null, and waiting up to a timeout for a person id, or for one of several car
 * numbers, to appear on a channel of a server reached by URI and credentials. The waits return a
 * nullable bool, so callers must handle null as a third outcome besides true and false.
 */
using TelreRex.Integration.PercoWeb.Interfaces.Reporters;
using TelreRex.Integration.PercoWeb.Models;

namespace TelreRex.Integration.PercoWeb.Interfaces;

public interface IAnalyticsServersManager
{
    Task<IReadOnlyList<AnalyticsChannel>> GetChannelsAsync(
        string host,
        IGetAnalyticsServerChannelsReporter getAnalyticsServerChannelsReporter,
        CancellationToken cancellationToken);

    Task<ISynchronizer?> CreateSynchronizerAsync(
        ICreateSynchronizerReporter createSynchronizerReporter,
        CancellationToken cancellationToken);

    Task<bool?> WaitUntilPersonAppearsAsync(
        uint personId,
        uint channelIndex,
        Uri uri,
        string login,
        string password,
        TimeSpan waitTimeout,
        IWaitUntilReporter waitUntilReporter,
        CancellationToken cancellationToken);

    Task<bool?> WaitUntilCarAppearsAsync(
        IReadOnlyList<string> numbers,
        uint channelIndex,
        Uri uri,
        string login,
        string password,
        TimeSpan waitTimeout,
        IWaitUntilReporter waitUntilReporter,
        CancellationToken cancellationToken);
}
