/*
 * Creates archive event streams: analytics events from the analytics server or the video server,
 * and log messages from the video server.
 */
using TelreRex.Client.SDK.Events;

namespace TelreRex.Client.ViewModels
{
    public interface IArchiveEventsStreamFactory
    {
        IArchiveEventsStream<AnalyticsEventViewModel> CreateAnalyticsServerStream();

        IArchiveEventsStream<AnalyticsEventViewModel> CreateVideoServerAnalyticsStream();

        IArchiveEventsStream<LogMessageData> CreateVideoServerLogStream();
    }
}
