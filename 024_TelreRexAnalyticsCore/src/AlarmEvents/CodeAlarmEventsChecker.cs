/*
 * Turns recognized-code analytics events into code alarm events by matching each event's text
 * against alarm codes and running every parsed alarm condition over the code groups found. The
 * alarm codes and the parsed checkers are cached in fields. Both are loaded at construction and
 * reloaded through a DelayedAction whenever their repository raises ItemsChanged. Condition
 * expressions that fail to parse are logged and left out, so the checker list holds only parsed
 * rules. Dispose cancels the read token, unsubscribes from both repositories and empties the
 * checker list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Extensions.Logging;
using TelreRex.Analytics.Core.Helpers;

namespace TelreRex.Analytics.Core.AlarmEvents
{
    public class CodeAlarmEventsChecker : IAlarmEventsChecker, IDisposable
    {
        private readonly ILogger<CodeAlarmEventsChecker> _logger;
        private readonly IRepository<AlarmCodeDetailed, AlarmCode> _alarmCodesRepository;
        /// <summary>
        /// Passed to every repository read and cancelled in Dispose.
        /// </summary>
        private readonly CancellationTokenSource _lifetime = new CancellationTokenSource();
        private readonly IRepository<CodeAlarmCondition, AlarmConditionDescription> _alarmsConditionsRepository;

        /// <summary>
        /// Starts empty, so CheckConditions matches no codes until the first read completes.
        /// </summary>
        private IReadOnlyList<AlarmCodeDetailed> _alarmCodes = Array.Empty<AlarmCodeDetailed>();
        private readonly DelayedAction _alarmCodesUpdate;
        private readonly DelayedAction _conditionsUpdate;

        /// <summary>
        /// Replaced as a whole list rather than edited, so a CheckConditions loop already iterating
        /// keeps the list it started with.
        /// </summary>
        private IReadOnlyList<AlarmCheckerBase<CodesGroup>> _checkers = Array.Empty<AlarmCheckerBase<CodesGroup>>();

        public CodeAlarmEventsChecker(IRepository<AlarmCodeDetailed, AlarmCode> alarmCodesRepository, IRepository<CodeAlarmCondition, AlarmConditionDescription> alarmConditionRepository,
            ILogger<CodeAlarmEventsChecker> logger)
        {
            _alarmCodesRepository = alarmCodesRepository;
            _alarmsConditionsRepository = alarmConditionRepository ?? throw new ArgumentNullException(nameof(alarmConditionRepository));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            // The first loads run before the handlers are attached. Both methods are async void,
            // so the constructor returns without waiting, and the fields keep their empty defaults
            // until the reads finish.
            AlarmCodesUpdate();
            ConditionsUpdate();

            // Repository change events go through these DelayedAction instances, built with a
            // four-second delay, rather than calling the update methods directly.
            _alarmCodesUpdate = new DelayedAction(AlarmCodesUpdate, TimeSpan.FromSeconds(4));
            _conditionsUpdate = new DelayedAction(ConditionsUpdate, TimeSpan.FromSeconds(4));

            _alarmCodesRepository.ItemsChanged += AlarmCodesRepositoryOnItemsChanged;
            _alarmsConditionsRepository.ItemsChanged += AlarmsConditionsRepositoryOnItemsChanged;
        }

        public void Dispose()
        {
            // Cancelled first so that a read still awaiting this token can be cancelled before the
            // token source is disposed.
            _lifetime.Cancel();

            _alarmCodesRepository.ItemsChanged -= AlarmCodesRepositoryOnItemsChanged;
            _alarmsConditionsRepository.ItemsChanged -= AlarmsConditionsRepositoryOnItemsChanged;

            _alarmCodesUpdate.Dispose();
            _conditionsUpdate.Dispose();
            _checkers = Array.Empty<AlarmCheckerBase<CodesGroup>>();
            _lifetime.Dispose();
        }

        /// <summary>
        /// Only CodeRecognizedEvent items are checked; a list with none of them yields no alarms.
        /// </summary>
        IReadOnlyList<AlarmEvent> IAlarmEventsChecker.CheckConditions(IReadOnlyList<AnalyticsEvent> events, IReadOnlyList<ChannelsGroup> channelsGroups, int channelID)
        {
            return CheckConditions(events.OfType<CodeRecognizedEvent>(), channelsGroups, channelID);
        }

        private IReadOnlyList<CodeAlarmEvent> CheckConditions(IEnumerable<CodeRecognizedEvent> codeEvents, IReadOnlyList<ChannelsGroup> channelsGroups, int channelID)
        {
            var result = new List<CodeAlarmEvent>();

            foreach (var codeEvent in codeEvents)
            {
                // Codes match by exact string equality with the event text, and the groups of all
                // matching codes are pooled. Example: two codes with value 'X', in groups G1 and
                // G2, give codesGroups [G1, G2] for an event reading 'X'.
                var relevantCodes = _alarmCodes.Where(code => code.CodeValue == codeEvent.Text).ToList();
                var codesGroups = relevantCodes.SelectMany(code => code.CodesGroups).ToList();

                foreach (var checker in _checkers)
                {
                    // Each checker is tested separately, so one event can raise several alarms,
                    // one per triggered condition. An event whose text matches no code still
                    // reaches the checkers with an empty group list, and a rule using '!intersect'
                    // on codes can trigger on it.
                    if (checker.IsTriggered(codesGroups, channelsGroups, out var triggeredCodesGroups, out var triggeredChannelsGroups))
                    {
                        // The first matching code is attached to the alarm, or null when no code
                        // matched.
                        result.Add(new CodeAlarmEvent(
                            checker.AlarmCondition,
                            codeEvent.EventTime,
                            codeEvent,
                            relevantCodes.FirstOrDefault(),
                            channelID,
                            triggeredCodesGroups,
                            triggeredChannelsGroups
                        ));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Writes parse failures to the checker's logger as error entries.
        /// </summary>
        private class ParseErrorsReporter<T> : AlarmCheckerBase<T>.IParseErrorsReporter where T : IEquatable<T>
        {
            private readonly ILogger<CodeAlarmEventsChecker> _logger;

            public ParseErrorsReporter(ILogger<CodeAlarmEventsChecker> logger)
            {
                _logger = logger;
            }

            public void UnknownOperator(string token)
            {
                _logger.LogError($"Alarm expression parse error: Unknown operator '{token}'.");
            }

            public void InvalidTokensLength(string expressionString, int expectedLength)
            {
                _logger.LogError($"Alarm expression parse error: '{expressionString}' has invalid tokens length (expected {expectedLength}).");
            }

            public void UnknownCondition(string token)
            {
                _logger.LogError($"Alarm expression parse error: Unknown condition '{token}'.");
            }
        }

        /// <summary>
        /// Any failure clears the cached codes, so code alarms stop matching until a later read
        /// succeeds.
        /// </summary>
        private async void AlarmCodesUpdate()
        {
            try
            {
                _alarmCodes = await _alarmCodesRepository.ReadAllAsync(_lifetime.Token);
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{nameof(_alarmCodesRepository)}.{nameof(_alarmCodesRepository.ReadAllAsync)}() failed.");
                _alarmCodes = Array.Empty<AlarmCodeDetailed>();
            }
        }

        /// <summary>
        /// A failed read returns early and leaves the previous checkers in place.
        /// </summary>
        private async void ConditionsUpdate()
        {
            IReadOnlyList<CodeAlarmCondition> eventsDescriptors;

            try
            {
                eventsDescriptors = await _alarmsConditionsRepository.ReadAllAsync(_lifetime.Token);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "_eventsDescriptorsRepository.ReadAllAsync() failed.");
                return;
            }

            // A new list is built and assigned only at the end, so readers never see a partly
            // filled list.
            var parserReporter = new ParseErrorsReporter<CodesGroup>(_logger);
            var checkers = new List<AlarmCheckerBase<CodesGroup>>();
            
            foreach (var eventDescriptor in eventsDescriptors)
            {
                if (CodeAlarmChecker.TryCreate(eventDescriptor, parserReporter, out var checker))
                {
                    checkers.Add(checker);
                }
            }

            _checkers = checkers;
        }

        /// <summary>
        /// The operation and the item are ignored; any change schedules a full reload.
        /// </summary>
        private void AlarmCodesRepositoryOnItemsChanged(EntityOperation _, AlarmCode __)
        {
            _alarmCodesUpdate.Invoke();
        }

        private void AlarmsConditionsRepositoryOnItemsChanged(EntityOperation _, AlarmConditionDescription __)
        {
            _conditionsUpdate.Invoke();
        }
    }
}
