/*
 * Turns analytics events into alarm events by testing them against alarm checkers built from the
 * condition descriptions in a repository. The checker list is loaded once at construction and
 * rebuilt on every ItemsChanged notification through a DelayedAction with a four-second TimeSpan.
 * Derived classes refresh their own items through a second DelayedAction. For each event of type
 * TEvent, the derived class maps it to items and their groups, every checker is asked whether it
 * triggers, and the derived class builds one alarm per hit. Lifetime's token goes to repository
 * reads and is cancelled on Dispose.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using TelreRex.Analytics.Core.Helpers;

namespace TelreRex.Analytics.Core.AlarmEvents
{
    public abstract class AlarmEventsCheckerBase<TEntity, TItem, TGroup, TEvent, TAlarmEvent> : IAlarmEventsChecker
        where TGroup : IEquatable<TGroup>
        where TEvent : FrameEvent
        where TAlarmEvent : AlarmEvent
    {
        /// <summary>
        /// Forwards expression parse errors raised while checkers are built to the owning class's
        /// logger at error level.
        /// </summary>
        private sealed class ParseErrorsReporter<T> : AlarmCheckerBase<T>.IParseErrorsReporter
            where T : IEquatable<T>
        {
            private readonly ILogger<AlarmEventsCheckerBase<TEntity, TItem, TGroup, TEvent, TAlarmEvent>> _logger;

            public ParseErrorsReporter(ILogger<AlarmEventsCheckerBase<TEntity, TItem, TGroup, TEvent, TAlarmEvent>> logger)
            {
                _logger = logger;
            }

            public void UnknownOperator(string token)
            {
                _logger.LogError("Alarm expression parse error: Unknown operator '" + token + "'.");
            }

            public void InvalidTokensLength(string expressionString, int expectedLength)
            {
                _logger.LogError($"Alarm expression parse error: '{expressionString}' has invalid tokens length (expected {expectedLength}).");
            }

            public void UnknownCondition(string token)
            {
                _logger.LogError("Alarm expression parse error: Unknown condition '" + token + "'.");
            }
        }

        /// <summary>
        /// Its token is passed to repository reads here and in derived classes; Dispose cancels it
        /// and then disposes it.
        /// </summary>
        protected readonly CancellationTokenSource Lifetime = new();

        private readonly IRepository<TEntity, AlarmConditionDescription> _alarmsConditionsRepository;
        protected readonly ILogger<AlarmEventsCheckerBase<TEntity, TItem, TGroup, TEvent, TAlarmEvent>> Logger;

        /// <summary>
        /// Protected so derived classes can request an item refresh from their own change events;
        /// it wraps ItemsUpdate with a four-second TimeSpan.
        /// </summary>
        protected readonly DelayedAction _itemsUpdate;

        private readonly DelayedAction _conditionsUpdate;

        /// <summary>
        /// Starts empty, so CheckConditions yields no alarms until the first load succeeds; it is
        /// only ever replaced as a whole list.
        /// </summary>
        private IReadOnlyList<AlarmCheckerBase<TGroup>> _checkers = Array.Empty<AlarmCheckerBase<TGroup>>();

        protected AlarmEventsCheckerBase([JetBrains.Annotations.NotNull] IRepository<TEntity, AlarmConditionDescription> alarmConditionRepository,
                                         [JetBrains.Annotations.NotNull] ILogger<AlarmEventsCheckerBase<TEntity, TItem, TGroup, TEvent, TAlarmEvent>> logger)
        {
            _alarmsConditionsRepository = alarmConditionRepository ?? throw new ArgumentNullException(nameof(alarmConditionRepository));
            Logger = logger ?? throw new ArgumentNullException(nameof(logger));

            // ConditionsUpdate is async void, so the constructor carries on before the read
            // finishes and early events may still see no checkers.
            ConditionsUpdate();

            _conditionsUpdate = new DelayedAction(ConditionsUpdate, TimeSpan.FromSeconds(4));
            _itemsUpdate = new DelayedAction(ItemsUpdate, TimeSpan.FromSeconds(4));

            _alarmsConditionsRepository.ItemsChanged += AlarmsConditionsRepositoryOnItemsChanged;
        }

        public virtual void Dispose()
        {
            // Cancelling first signals the token held by any pending read before the token source
            // is disposed at the end.
            Lifetime.Cancel();

            _alarmsConditionsRepository.ItemsChanged -= AlarmsConditionsRepositoryOnItemsChanged;

            _conditionsUpdate.Dispose();
            _itemsUpdate.Dispose();

            _checkers = Array.Empty<AlarmCheckerBase<TGroup>>();

            Lifetime.Dispose();
        }

        IReadOnlyList<InfoEventBase> IAlarmEventsChecker.CheckConditions(IReadOnlyList<AnalyticsEvent> events, 
                                                                         Lazy<IReadOnlyList<ChannelsGroup>> channelsGroups, 
                                                                         int channelID)
        {
            // OfType drops events that are not TEvent, so other event kinds produce nothing here.
            return CheckConditions(events.OfType<TEvent>(), channelsGroups, channelID);
        }

        private IReadOnlyList<TAlarmEvent> CheckConditions(IEnumerable<TEvent> events, 
                                                           Lazy<IReadOnlyList<ChannelsGroup>> channelsGroups, 
                                                           int channelID)
        {
            var res = new List<TAlarmEvent>();

            // Every event is tested against every checker, giving one alarm per pair that
            // triggers; for example, 2 events with 3 checkers, one firing on each event, give 2
            // alarms. channelsGroups.Value is read only inside this loop, so with no events or no
            // checkers the lazy list is never built.
            foreach (var ev in events)
            {
                List<TItem> items = GetItems(ev);
                List<TGroup> itemGroups = GetItemGroups(items);

                // Each pass reads _checkers once, so a reload that swaps in a new list takes
                // effect from the next event rather than mid-loop.
                foreach (var checker in _checkers)
                {
                    if (checker.IsTriggered(itemGroups, channelsGroups.Value, out var triggeredObjectsGroups, out var triggeredChannelsGroups))
                    {
                        // The first item, or default when GetItems found none, is passed as the
                        // event's object; the null-forgiving operators rely on IsTriggered filling
                        // both group lists when it returns true.
                        res.Add(CreateEvent(checker.AlarmCondition, 
                                            ev.EventTime, 
                                            ev, 
                                            items.FirstOrDefault(), 
                                            channelID, 
                                            triggeredObjectsGroups!, 
                                            triggeredChannelsGroups!));
                    }
                }
            }

            return res;
        }

        protected abstract List<TItem> GetItems(TEvent ev);
        protected abstract List<TGroup> GetItemGroups(IReadOnlyList<TItem> items);
        protected abstract TAlarmEvent CreateEvent(AlarmConditionDescription alarmCondition,
                                                   DateTime eventTime,
                                                   TEvent causeEvent,
                                                   TItem item,
                                                   int channelID,
                                                   IReadOnlyList<TGroup> triggeredObjectsGroups,
                                                   IReadOnlyList<ChannelsGroup> triggeredChannelsGroups);
        protected abstract bool TryCreateChecker(TEntity condition, AlarmCheckerBase<TGroup>.IParseErrorsReporter reporter, out AlarmCheckerBase<TGroup>? alarmChecker);
        protected abstract void ItemsUpdate();

        private async void ConditionsUpdate()
        {
            IReadOnlyList<TEntity> eventsDescriptors;

            try
            {
                eventsDescriptors = await _alarmsConditionsRepository.ReadAllAsync(Lifetime.Token);
            }
            catch (Exception ex)
            {
                // A failed read returns early and keeps the previous checkers.
                Logger.LogError(ex, "_eventsDescriptorsRepository.ReadAllAsync() failed.");

                return;
            }

            var reporter = new ParseErrorsReporter<TGroup>(Logger);

            var checkers = new List<AlarmCheckerBase<TGroup>>();

            // Descriptors that fail to parse are skipped, so one bad condition does not block the
            // rest.
            foreach (var descriptor in eventsDescriptors)
            {
                if (TryCreateChecker(descriptor, reporter, out var checker))
                {
                    checkers.Add(checker!);
                }
            }

            // The list is fully built before assignment, so CheckConditions never sees a
            // half-filled list.
            _checkers = checkers;
        }

        /// <summary>
        /// Any change, whatever the operation or entity, schedules a reload of all conditions.
        /// </summary>
        private void AlarmsConditionsRepositoryOnItemsChanged(EntityOperation _, AlarmConditionDescription __) => _conditionsUpdate.Invoke();
    }
}
