/*
 * Produces class-counting alarm events by running a set of condition checkers over each incoming
 * batch of ClassCountingNotifyEvent items. It also returns any events that checkers raised through
 * CheckerReset since the previous call. The checker list is rebuilt whenever the non-deleted
 * conditions change. It subscribes to channel configuration changes and keeps a snapshot of each
 * enabled channel that has a class-counter detector. On every change it diffs the old snapshot
 * against the new one and tells all checkers which groups and which classes were dropped. Dispose
 * unsubscribes, resets every checker and sets the checker list to null.
 */
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using TelreRex.Analytics.Core.Configuration;
using TelreRex.Enterprise.Domain.Shared;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelreRex.Analytics.Core.AlarmEvents
{
    public sealed class ClassCountingAlarmEventsChecker : AlarmEventsChecker<ClassCountingCondition>
    {
        private List<ClassCountingConditionChecker> _checkers = new List<ClassCountingConditionChecker>();
        /// <summary>
        /// Keyed by channel id; each change compares this snapshot with a fresh one and then
        /// replaces it.
        /// </summary>
        private Dictionary<int, (IReadOnlyList<Guid>, ObjectClassType[])> _channelsInfo;// GroupIds, counted classes
        /// <summary>
        /// Filled by OnCheckerReset and drained by the next CheckConditions call.
        /// </summary>
        private List<InfoEventBase> _events;
        private IConfigurationManager ConfigManager { get; }


        public ClassCountingAlarmEventsChecker([NotNull] IRepository<ClassCountingCondition, AlarmConditionDescription> alarmConditionRepository,
            [NotNull] ILogger<ClassCountingAlarmEventsChecker> logger,
            [NotNull] IConfigurationManager configManager) :
            base(alarmConditionRepository, logger)
        {
            ConfigManager = configManager ?? throw new ArgumentNullException(nameof(configManager));
            ConfigManager.ChannelsChanged += CurrentConfigurationChanged;
            _channelsInfo = GetActiveChannels();
            _events = new List<InfoEventBase>();
        }

        public override IReadOnlyList<InfoEventBase> CheckConditions(IReadOnlyList<AnalyticsEvent> events, Lazy<IReadOnlyList<ChannelsGroup>> channelGroups, int channelID)
        {
            // Copying before Clear means queued reset events are returned exactly once, even on
            // the early returns below.
            var notGeneratedEvents = new List<InfoEventBase>(_events);
            _events.Clear();
            // Reading Value forces the lazy group list; with no groups, only queued reset events
            // are returned.
            if (channelGroups.Value == null || channelGroups.Value.Count == 0) return notGeneratedEvents;
            var classCountingEvents = events.OfType<ClassCountingNotifyEvent>();
            var notifyEventsList = classCountingEvents.ToList();
            if (!notifyEventsList.Any()) return notGeneratedEvents;

            // Every checker sees the same notify list, and results are appended in checker order.
            notGeneratedEvents.AddRange(_checkers.SelectMany(checker=>checker.Run(channelID, channelGroups.Value, notifyEventsList)));
            return notGeneratedEvents;
        }

        protected override void ConditionsUpdated()
        {
            // Deleted conditions are removed from Conditions itself, so UpdateCheckers prunes
            // their checkers.
            Conditions = Conditions.Where(x => x.IsDeleted == false).ToList();
            UpdateCheckers();
        }

        private void UpdateCheckers()
        {
            // The list is null only after Dispose; it is recreated here.
            if (_checkers == null)
                _checkers = new List<ClassCountingConditionChecker>(Conditions.Count);

            foreach (var condition in Conditions)
            {
                var result = false;
                // The first checker whose UpdateCondition accepts the condition takes it. If none
                // accepts it, a new checker is made only for ClassCountingHighCondition, so other
                // condition types with no accepting checker get none.
                foreach (var checker in _checkers)
                {
                    result = checker.UpdateCondition(condition);
                    if (result)
                    {
                        break;
                    }
                }
                if (result == false && condition is ClassCountingHighCondition)
                {
                    var checker = new ClassCountingConditionHighChecker(condition);
                    checker.CheckerReset += OnCheckerReset;
                    _checkers.Add(checker);
                }
            }

            // Both queries are lazy. obsoleteCheckers must be enumerated by ResetCheckers before
            // RemoveAll, or it would find nothing to reset.
            var curConditions = Conditions.Select(x=>x.Id);
            var obsoleteCheckers = _checkers.Where(x => curConditions.Contains(x.GetId()) == false);
            ResetCheckers(obsoleteCheckers);

            _checkers.RemoveAll(x => curConditions.Contains(x.GetId()) == false);
        }

        private void OnCheckerReset(object sender, IReadOnlyList<InfoEventBase> e)
        {
            _events.AddRange(e);
        }

        /// <summary>
        /// The argument is ignored; the state is rebuilt from ConfigManager.Channels.
        /// </summary>
        private void CurrentConfigurationChanged(IReadOnlyDictionary<int, Channel> _)
        {
            var channelsState = GetActiveChannels();
            ConfigChanged(_channelsInfo, channelsState);
            _channelsInfo = channelsState;
        }


        private void ConfigChanged(Dictionary<int, (IReadOnlyList<Guid>, ObjectClassType[])> oldChannelsState, 
            Dictionary<int, (IReadOnlyList<Guid>, ObjectClassType[])> newChannelsState)
        {
            // проверяем измение списка связанных с событием групп
            var filteredChannels = oldChannelsState.Where(x=>newChannelsState.ContainsKey(x.Key)).ToDictionary(x=>x.Key, x=>x.Value);
            // For channels present in both snapshots, this collects groups that were dropped. For
            // example, old {A,B} and new {B} gives A.
            var diffGroups = filteredChannels.Select(x=>x.Value.Item1.Except(newChannelsState[x.Key].Item1)).ToList();

            // проверяем изменение списка объектов
            var removedChannels = oldChannelsState.Keys.Except(newChannelsState.Keys);
            // Every group of a channel that is gone or no longer qualifies counts as changed.
            var releaseGroups = oldChannelsState.Where(x => removedChannels.Contains(x.Key)).Select(x => x.Value.Item1);
            diffGroups.AddRange(releaseGroups);
            var changedGroups = diffGroups.SelectMany(i => i).Distinct().ToList();
            foreach (var checker in _checkers)
            {
                checker.GroupsChanged(changedGroups);
            }

            // Classes no longer counted on a surviving channel are paired with that channel's old
            // group ids.
            var classLimit = filteredChannels.Select(x => 
                (x.Value.Item1, Classes:x.Value.Item2.Except(newChannelsState[x.Key].Item2)));

            // Inverted to a class-to-groups map. If channel 1 (group A) and channel 2 (group B)
            // both drop class X, this gives X → [A,B].
            var changedClasses = classLimit.SelectMany(x=>x.Classes, (x, objectClass) => (objectClass, x.Item1)).GroupBy(p => p.objectClass).ToDictionary(x => x.Key, y => y.SelectMany(x => x.Item2).Distinct().ToArray());
            
            foreach (var classChecker in _checkers)
            {
                classChecker.ClassChanged(changedClasses);
            }
        }


        private Dictionary<int, (IReadOnlyList<Guid>, ObjectClassType[])> GetActiveChannels()
        {
            var channels = ConfigManager.Channels;
            // Only enabled channels with a ClassCounterDetectorSettings qualify; classes come from
            // the first such detector's Limits.
            return channels.Where(ch=>ch.Value.Analytics.Detectors.Any(ds=>ds is ClassCounterDetectorSettings) && ch.Value.IsEnabled).Select(x=>
                {
                    var channelId = x.Key;
                    var channelGroups = x.Value.ChannelsGroupsIds;
                    var ccds = x.Value.Analytics.Detectors.FirstOrDefault(ds=>ds is ClassCounterDetectorSettings) as ClassCounterDetectorSettings;
                    var classes = ccds?.Limits.Select(y => (ObjectClassType)y.ClassType).ToArray();
                    return (channelId, (channelGroups, classes));
                }).ToDictionary(x=>x.Item1, x=>x.Item2);
        }

        public override void Dispose()
        {
            ConfigManager.ChannelsChanged -= CurrentConfigurationChanged;
            ResetCheckers(_checkers);
            _checkers.Clear();
            _checkers = null;
            base.Dispose();
        }

        /// <summary>
        /// Reset runs before the handler is removed, so events raised during Reset still reach
        /// _events.
        /// </summary>
        private void ResetCheckers(IEnumerable<ClassCountingConditionChecker> checkers)
        {
            foreach (var checker in checkers)
            {
                checker.Reset();
                checker.CheckerReset -= OnCheckerReset;
            }
        }
    }
}
