/*
 * Restarts the pipeline of a failed, still-enabled channel after a delay chosen by the reanimation
 * strategy. It does this by applying a channel set in which that channel is first disabled and
 * then enabled again.
 */
using Microsoft.Extensions.Logging;
using TelreRex.Analytics.Core.Configuration;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TelreRex.Analytics.Core.Services;

internal class PipelineRecover(
    Action<IReadOnlyDictionary<int, Channel>> applyAction,
    IReanimationStrategy strategy,
    IConfigurationManager configurationManager,
    ILogger logger)
{
    public async Task MakeAsync(IAnalyticsPipeline pipeline)
    {
        var channels = configurationManager.Channels;
        if (!channels.TryGetValue(pipeline.AnalyticsChannelID, out var channel) || !channel.IsEnabled)
        {
            return;
        }

        logger.LogInformation("Pipeline of channel: '{ChannelName}' is failed!", channel.Name);

        var waiting = strategy.NextAfter();
        // A TimeSpan.MaxValue from the strategy means no further restart attempt.
        if (waiting == TimeSpan.MaxValue)
        {
            return;
        }

        logger.LogInformation("Waiting before restarting: '{TimeSpan}'!", waiting);
        await Task.Delay(waiting);

        // Configuration is reread after the wait, since the channel may have been removed or
        // disabled meanwhile.
        channels = configurationManager.Channels;
        if (!channels.TryGetValue(pipeline.AnalyticsChannelID, out channel) || !channel.IsEnabled)
        {
            return;
        }

        // Both applications use this copy, so every other channel reaches applyAction exactly as
        // in the current configuration.
        var channelsClone = channels.ToDictionary();

        ApplyForChannel(enabled: false);
        ApplyForChannel(enabled: true);

        logger.LogInformation("Recovering Completed: {ChannelName}!", channel.Name);

        void ApplyForChannel(bool enabled)
        {
            channelsClone[pipeline.AnalyticsChannelID] = channel with
            {
                IsEnabled = enabled
            };

            applyAction(channelsClone);
        }
    }
}
