/*
 * Describes a disposable watcher over a list of channel indexes, with a last-use time. It can wait
 * on one channel, bounded by a timeout and a cancellation token, until a given person id or any of
 * several car numbers appears. Problems go to the passed reporter, and the result is a nullable
 * bool, so callers must handle null as well as true and false.
 */
using TelreRex.Integration.PercoWeb.Interfaces.Reporters;
using TelreRex.Integration.PercoWeb.Models.Perco;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Integration.PercoWeb.Interfaces;

public interface ISubscription : IDisposable
{
    DateTime LastUseDateTime { get; }

    IReadOnlyList<uint> ChannelsIndexes { get; }

    Task<bool?> WaitUntilPersonAppearsAsync(uint personId, uint channelIndex, IWaitUntilReporter waitUntilReporter, TimeSpan waitTimeout, CancellationToken cancellationToken);

    Task<bool?> WaitUntilCarAppearsAsync(IReadOnlyList<string> numbers, uint channelIndex, IWaitUntilReporter waitUntilReporter, TimeSpan waitTimeout, CancellationToken cancellationToken);
}
