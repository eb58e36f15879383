/*
 * Runs a fixed set of alarm checkers over one channel's analytics events and joins what they find
 * into a single list. The set is the required code checker followed by any extra checkers passed
 * in. Channel groups are kept in memory: they are loaded without waiting in the constructor and
 * loaded again whenever the repository raises ItemsChanged. CheckConditions maps the channel's
 * group ids onto that copy only when a checker asks for them. Dispose stops the reloads and
 * cancels the token given to reads.
 */
using Microsoft.Extensions.Logging;
using TelreRex.Analytics.Core.Configuration;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace TelreRex.Analytics.Core.AlarmEvents
{
    /// <summary>
    /// Проверяет сработку условий обнаружения событий тревоги.
    /// </summary>
    public class CompositeAlarmEventsChecker : ICompositeAlarmEventsChecker, IDisposable
    {
        public CompositeAlarmEventsChecker(
            IConfigurationProvider configurationProvider,
            IRepository<ChannelsGroup, ChannelsGroup> channelsGroupsRepository,
            CodeAlarmEventsChecker codeAlarmEventsChecker,
            ILogger<CompositeAlarmEventsChecker> logger,
            IEnumerable<IAlarmEventsChecker> otherCheckers = null)
        {
            if (codeAlarmEventsChecker == null)
                throw new ArgumentNullException(nameof(codeAlarmEventsChecker));

            _configurationProvider = configurationProvider ?? throw new ArgumentNullException(nameof(configurationProvider));
            _channelsGroupsRepository = channelsGroupsRepository ?? throw new ArgumentNullException(nameof(channelsGroupsRepository));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));

            // The code checker comes first, so its events lead the combined list; a null
            // otherCheckers counts as no extra checkers.
            _checkers = new IAlarmEventsChecker[]
            {
                codeAlarmEventsChecker
            }.Concat(otherCheckers ?? Array.Empty<IAlarmEventsChecker>()).ToArray();
            // Not awaited: until the first read finishes, _channelsGroups stays empty and checkers
            // find no groups.
            UpdateChannelsGroups();
            _channelsGroupsRepository.ItemsChanged += ChannelsGroupsRepositoryOnItemsChanged;
        }

        private void ChannelsGroupsRepositoryOnItemsChanged(EntityOperation _, ChannelsGroup __)
        {
            UpdateChannelsGroups();
        }

        public void Dispose()
        {
            _channelsGroupsRepository.ItemsChanged -= ChannelsGroupsRepositoryOnItemsChanged;
            _lifetime.Cancel();
            _lifetime.Dispose();
        }

        /// <summary>
        /// Returns an empty list when the channel is not configured; the checkers that need the
        /// channel's groups find none when none of its group ids matches a loaded group.
        /// </summary>
        public IReadOnlyList<InfoEventBase> CheckConditions(
            IReadOnlyList<AnalyticsEvent> events,
            int channelID)
        {
            if (!_configurationProvider.CurrentConfiguration.Channels.TryGetValue(channelID, out var channel))
                return Array.Empty<AlarmEvent>();

            // Evaluated at most once per call, and only if a checker reads Value. The order
            // follows the channel's ids, unknown ids drop out and repeats stay: ids [3, 7, 3] with
            // groups 3 and 5 loaded give [group 3, group 3].
            var channelsGroups = new Lazy<IReadOnlyList<ChannelsGroup>>(() => channel.ChannelsGroupsIds
                .Select(id => _channelsGroups.FirstOrDefault(group => group.Id == id))
                .Where(item => item != null)
                .ToArray());

            return _checkers
                .SelectMany(checker => checker.CheckConditions(events, channelsGroups, channelID))
                .ToList();
        }

        /// <summary>
        /// Each successful read replaces the whole list reference, so a reader sees either the old
        /// list or the new one. A failure is logged and the old list is kept.
        /// </summary>
        private async void UpdateChannelsGroups()
        {
            try
            {
                _channelsGroups = await _channelsGroupsRepository.ReadAllDescriptionsAsync(_lifetime.Token);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "_channelsGroupsRepository.ReadAllAsync() failed.");
            }
        }

        private readonly IConfigurationProvider _configurationProvider;
        private readonly IRepository<ChannelsGroup, ChannelsGroup> _channelsGroupsRepository;
        private readonly ILogger<CompositeAlarmEventsChecker> _logger;
        private readonly IReadOnlyList<IAlarmEventsChecker> _checkers;

        private readonly CancellationTokenSource _lifetime = new CancellationTokenSource();
        private IReadOnlyList<ChannelsGroup> _channelsGroups = Array.Empty<ChannelsGroup>();
    }
}
