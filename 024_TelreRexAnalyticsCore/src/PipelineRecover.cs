/*
 * Restarts a failed analytics pipeline. It checks that the channel still exists and is enabled,
 * then asks the reanimation strategy how long to wait. After waiting it checks the channel again.
 * It then applies the full channel set twice, first with this channel disabled and then enabled,
 * through the supplied apply action.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelreRex.Analytics.Core.Configuration;
using Microsoft.Extensions.Logging;
using IConfigurationManager = TelreRex.Analytics.Core.Configuration.IConfigurationManager;

namespace TelreRex.Analytics.Core
{
    /// <summary>
    /// Вспомогательная утилита для восстановления пайплайна работы аналитики.
    /// </summary>
    internal class PipelineRecover
    {
        private readonly Action<IReadOnlyDictionary<int, Channel>> _applyAction;
        private readonly IReanimationStrategy _strategy;
        private readonly IConfigurationManager _configurationManager;
        private readonly ILogger _logger;

        public PipelineRecover(
            Action<IReadOnlyDictionary<int, Channel>> applyAction,
            IReanimationStrategy strategy,
            IConfigurationManager configurationManager,
            ILogger logger)
        {
            _applyAction = applyAction;
            _strategy = strategy;
            _configurationManager = configurationManager;
            _logger = logger;
        }

        public async Task MakeAsync(IAnalyticsPipeline pipeline)
        {
            var channels = _configurationManager.Channels;
            // Unknown or disabled channels are not recovered.
            if (!channels.TryGetValue(pipeline.AnalyticsChannelID, out Channel channel) || !channel.IsEnabled)
            {
                return;
            }

            _logger.LogInformation("Pipeline of channel: '{ChannelName}' is failed!", channel.Name);

            // Подождём дабы восстановление было должного.
            TimeSpan waiting = _strategy.NextAfter();
            // MaxValue means the strategy gives up. The check also keeps it out of Task.Delay,
            // which rejects delays that large.
            if (waiting == TimeSpan.MaxValue)
            {
                // нет смысла ожидать.
                return;
            }

            _logger.LogInformation("Waiting before restarting: '{TimeSpan}'!", waiting);
            // No cancellation token is passed, so this wait cannot be cut short.
            await Task.Delay(waiting);

            // Вероятно, что конфигурация канала могла измениться в следствии ожидания, проверяем ещё раз.
            channels = _configurationManager.Channels;
            // The channel is read again so that the restart uses settings current after the wait.
            if (!channels.TryGetValue(pipeline.AnalyticsChannelID, out channel) || !channel.IsEnabled)
            {
                return;
            }

            // Перезапускаем работу аналитики
            var channelsClone = channels.ToDictionary();

            // Disable, then enable. Each call applies the whole channel set, and the other
            // channels are passed unchanged.
            Restart(false);
            Restart(true);

            void Restart(bool enabled)
            {
                // The with-expression copies the channel record from the second lookup with only
                // IsEnabled changed. Edits go into the locally built dictionary, not into
                // Channels.
                channelsClone[pipeline.AnalyticsChannelID] = channel with {IsEnabled = enabled};
                _applyAction(channelsClone);
            }

            _logger.LogInformation("Recovering Completed: {ChannelName}!", channel.Name);
        }
    }
}
