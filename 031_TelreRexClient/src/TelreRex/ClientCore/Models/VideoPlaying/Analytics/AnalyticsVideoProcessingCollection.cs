/*
 * Supplies the real-time processing base with one AnalyticsPlayerVideoProcessing per channel
 * subscription; CreateProcessing is the only hook this class overrides.
 */
using TelreRex.Client.SDK;
using TelreRex.ClientCore.ViewModels;
using TelreRex.Client.Models;

namespace TelreRex.ClientCore.Models.VideoPlaying.Analytics
{
    /// <summary>
    /// Класс для обработки RealTime
    /// </summary>
    internal class AnalyticsVideoProcessingCollection : RealtimeVideoProcessingBase<AnalyticsPlayerVideoProcessing>
    {
        protected override AnalyticsPlayerVideoProcessing CreateProcessing(IChannelInteraction subscription, IServerChannel channel)
        {
            return new AnalyticsPlayerVideoProcessing(subscription, channel);
        }
    }
}
