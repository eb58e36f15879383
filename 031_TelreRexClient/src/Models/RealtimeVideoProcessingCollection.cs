/*
 * Supplies the realtime processing base with a factory that wraps each subscription and channel in
 * a RealtimeProcessing.
 */
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

internal class RealtimeVideoProcessingCollection : RealtimeVideoProcessingBase<RealtimeProcessing>
{
    protected override RealtimeProcessing CreateProcessing(IChannelInteraction subscription, IServerChannel channel)
    {
        return new RealtimeProcessing(subscription, channel);
    }
}
