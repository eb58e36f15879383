/*
 * Lightweight media connection for a channel whose only action is requesting single images, from
 * the substream or the main stream as the caller chooses.
 */
using TelreRex.Messaging;

namespace TelreRex
{
    public class TimeLapseSubscription : MediaConnection
    {
        public TelreRexChannel ParentChannel { get; }

        public TimeLapseSubscription(TelreRexChannel parentChannel)
            :base(parentChannel.Server)
        {
            ParentChannel = parentChannel;
        }
        
        public void RequestImage(bool substream)
        {
            SendRequest(new GetImageCommand(ParentChannel.ChannelID, substream));
        }
    }
}
