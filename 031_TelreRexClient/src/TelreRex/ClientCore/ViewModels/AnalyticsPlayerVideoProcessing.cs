/*
 * Defines a subclass of RealtimeProcessing that adds no behavior of its own.
 */
using Microsoft.Extensions.Logging;

using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using TelreRex.Client.Services;
using TelreRex.Codec;
using TelreRex.Play;

namespace TelreRex.ClientCore.ViewModels
{
    public class AnalyticsPlayerVideoProcessing : RealtimeProcessing
    {
        /// <summary>
        /// Passes both arguments unchanged to the base constructor and does no further setup.
        /// </summary>
        public AnalyticsPlayerVideoProcessing(IChannelInteraction subscription, IServerChannel channel) :
            base(subscription, channel)
        {

        }
    }
}
