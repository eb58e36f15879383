using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Threading.Channels;

namespace TelreRex.Analytics.Core.Services;

public class ExternalEventService : IExternalEventService
{
    /// <summary>
    /// Route keys match case-insensitively, so "Cam1" and "cam1" share subscribers.
    /// </summary>
    private readonly ConcurrentDictionary<string, ConcurrentDictionary<Guid, Channel<AggregatedEvent>>> _subscriptions =
        new(StringComparer.OrdinalIgnoreCase);

    public async ValueTask PushAsync(string routeKey, AggregatedEvent analyticsEvent)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(routeKey);
        ArgumentNullException.ThrowIfNull(analyticsEvent);

        if (!_subscriptions.TryGetValue(routeKey, out var subscribers))
            return;

        // Subscribers are written one after another, and a full queue makes the write wait, so
        // one slow reader holds up delivery to the rest and the caller.
        foreach (var subscriber in subscribers.Values)
        {
            while (await subscriber.Writer.WaitToWriteAsync())
                if (subscriber.Writer.TryWrite(analyticsEvent))
                    break;
        }
    }

    public IAsyncEnumerable<AggregatedEvent> PopAsync(string routeKey, CancellationToken cancellationToken)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(routeKey);
        return PopCoreAsync(routeKey, cancellationToken);
    }

    private async IAsyncEnumerable<AggregatedEvent> PopCoreAsync(
        string routeKey,
        [EnumeratorCancellation] CancellationToken cancellationToken)
    {
        var subscriptionId = Guid.NewGuid();
        var channel = Channel.CreateBounded<AggregatedEvent>(
            new BoundedChannelOptions(100)
            {
                FullMode = BoundedChannelFullMode.Wait,
                SingleReader = true,
                SingleWriter = false
            });

        // Creating the set is atomic per key, but an empty set is never removed, so one stays in
        // place for each route key ever subscribed.
        var subscribers = _subscriptions.GetOrAdd(routeKey, _ => new());
        subscribers[subscriptionId] = channel;

        try
        {
            // Cancelling the token ends the stream. Nothing completes the channel while it is
            // being read, so without a token the reader waits forever.
            await using var enumerator = channel.Reader.ReadAllAsync(cancellationToken).GetAsyncEnumerator();
            while (await enumerator.MoveNextAsync() == true)
                yield return enumerator.Current;
        }
        finally
        {
            // The subscription is removed on cancel or early dispose, so later pushes skip this
            // channel.
            if (_subscriptions.TryGetValue(routeKey, out var current))
                current.TryRemove(subscriptionId, out _);
            channel.Writer.TryComplete();
        }
    }
}
