/*
 * A disposable handle for waiting on appearances on a set of channels. It records when it was last
 * used and which channel indexes it covers. Unlike the manager's wait methods, it takes no Uri or
 * credentials, so the connection lives with the subscription. Here the reporter comes before the
 * timeout in each signature.
 */
using TelreRex.Integrations.PercoWeb.Interfaces.Reporters;

namespace TelreRex.Integrations.PercoWeb.Interfaces;

public interface ISubscription : IDisposable
{
    /// <summary>
    /// Gives the time of the last use, so callers can compare it and dispose idle subscriptions.
    /// </summary>
    DateTime LastUseDateTime { get; }

    /// <summary>
    /// Lists the channel indexes this subscription covers. A wait call supplies one channelIndex,
    /// which should be among these.
    /// </summary>
    IReadOnlyList<uint> ChannelsIndexes { get; }

    Task<bool?> WaitUntilPersonAppearsAsync(
        uint personId,
        uint channelIndex,
        IWaitUntilReporter waitUntilReporter,
        TimeSpan waitTimeout,
        CancellationToken cancellationToken);

    Task<bool?> WaitUntilCarAppearsAsync(
        IReadOnlyList<string> numbers,
        uint channelIndex,
        IWaitUntilReporter waitUntilReporter,
        TimeSpan waitTimeout,
        CancellationToken cancellationToken);

    Task<bool?> WaitUntilPersonOrCarAppearsAsync(
        uint personId,
        IReadOnlyList<string> numbers,
        uint channelIndex,
        IWaitUntilReporter waitUntilReporter,
        TimeSpan waitTimeout,
        CancellationToken cancellationToken);
}
