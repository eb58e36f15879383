/*
 * A realtime processing collection that adds newly enabled processings to the existing set instead
 * of replacing it. It then disables every processing that no player holds in DecodersDictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TelreRex.Client.Models;

using UICommon;
using SDK;

internal class UniqueDecodersVideoProcessingCollection : RealtimeVideoProcessingCollection
{
    public Task DisableProcessingAsync(IReadOnlyList<RealtimeProcessing> processing)
    {
        return DisableChannelsAsync(processing);
    }

    public override void SetEnabledChannels(IReadOnlyList<IServerChannel> channels, Action<RealtimeProcessing>? onVideoProcessingConnected)
    {
        lock (_syncRoot)
        {
            // Existing and newly enabled processings are joined under the lock, so enabling adds
            // to the set rather than replacing it.
            var existingChannels = GetChannels();
            var newChannels = EnableChannelsAsync(channels, onVideoProcessingConnected);
            var notUsedChannels = existingChannels.Concat(newChannels).ToList();
            SetChannels(notUsedChannels);
        }
    
        // Runs after the lock is released.
        ClearUnusedChannels();
    }

    private void ClearUnusedChannels()
    {
        var channels = GetChannels().Where(channel => !DecodersDictionary.ContainsValue(channel)).ToList();
        DisableChannelsAsync(channels).Watch("Failed to disable unused channels");
    }

    public Dictionary<RealTimePlayer, RealtimeProcessing> DecodersDictionary { get; } = new();
}
