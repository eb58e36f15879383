/*
 * A disposable event source bound to one analytics channel, identified by its ID.
 */
namespace TelreRex.Analytics.Core.Services;

public interface IDominationEventsSource : IDisposable
{
    int AnalyticsChannelId { get; }
}
