/*
 * Declares operations against analytics servers: listing a host's channels, creating an
 * ISynchronizer, and three waits for a person, a car or either to appear on a channel. The wait
 * methods receive the server Uri, login and password on every call rather than holding them, so
 * each call names its own target. Each operation reports problems through the reporter it is given
 * and honours the cancellation token.
 */
using TelreRex.Integrations.PercoWeb.Interfaces.Reporters;
using TelreRex.Integrations.PercoWeb.Models;

namespace TelreRex.Integrations.PercoWeb.Interfaces;

public interface IAnalyticsServersManager
{
    /// <summary>
    /// The host is a plain string. It is the same key used by the configuration editor's host-based
    /// methods.
    /// </summary>
    Task<IReadOnlyList<AnalyticsChannel>> GetChannelsAsync(
        string host,
        IGetAnalyticsServerChannelsReporter getAnalyticsServerChannelsReporter,
        CancellationToken cancellationToken);

    /// <summary>
    /// The synchronizer is produced asynchronously. Its creation reporter includes
    /// AnalyticsServersIsRequired, so creation can report a missing server list.
    /// </summary>
    Task<ISynchronizer> CreateSynchronizerAsync(
        ICreateSynchronizerReporter createSynchronizerReporter,
        CancellationToken cancellationToken);

    /// <summary>
    /// Returns a nullable bool, so timeout, failure and a negative result need not collapse into
    /// one value. The reporter offers Timeout alongside connection errors for the wait itself.
    /// </summary>
    Task<bool?> WaitUntilPersonAppearsAsync(
        uint personId,
        uint channelIndex,
        Uri uri,
        string login,
        string password,
        TimeSpan waitTimeout,
        IWaitUntilReporter waitUntilReporter,
        CancellationToken cancellationToken);

    /// <summary>
    /// Takes a list of plate numbers rather than one, so any of several numbers can match on the
    /// channel.
    /// </summary>
    Task<bool?> WaitUntilCarAppearsAsync(
        IReadOnlyList<string> numbers,
        uint channelIndex,
        Uri uri,
        string login,
        string password,
        TimeSpan waitTimeout,
        IWaitUntilReporter waitUntilReporter,
        CancellationToken cancellationToken);

    /// <summary>
    /// Combines both criteria: a person id and a list of plate numbers are watched on the same
    /// channel under one timeout.
    /// </summary>
    Task<bool?> WaitUntilPersonOrCarAppearsAsync(
        uint personId,
        IReadOnlyList<string> numbers,
        uint channelIndex,
        Uri uri,
        string login,
        string password,
        TimeSpan waitTimeout,
        IWaitUntilReporter waitUntilReporter,
        CancellationToken cancellationToken);
}
