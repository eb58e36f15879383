/*
 * Live analytics feed read through a channel reader, with a settable filter and an event for
 * exceptions.
 */
using System;
using System.Threading.Channels;

namespace TelreRex.Client.SDK;

public interface IRealtimeAnalyticsSubscription : IDisposable
{
    ChannelReader<AnalyticsEvent> Events { get; }
    event EventHandler<Exception> OnException;

    void Set(RealtimeAnalyticsFilter filter);
}
