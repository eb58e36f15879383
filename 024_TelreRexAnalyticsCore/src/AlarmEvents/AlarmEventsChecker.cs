using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Extensions.Logging;

namespace TelreRex.Analytics.Core.AlarmEvents
{
    /// <summary>
    /// Base of a checker that keeps the conditions of its repository: they are read at start and
    /// again a few seconds after a change, and the checker is told each time through
    /// ConditionsUpdated.
    /// </summary>
    public abstract class AlarmEventsChecker<TCondition> : IAlarmEventsChecker
    {
        private readonly IRepository<TCondition, AlarmConditionDescription> _conditionsRepository;
        private readonly DelayedAction _conditionsUpdate;
        private readonly CancellationTokenSource _lifetime = new();

        protected ILogger Logger { get; }

        protected IReadOnlyList<TCondition> Conditions { get; set; } = Array.Empty<TCondition>();

        protected AlarmEventsChecker(IRepository<TCondition, AlarmConditionDescription> conditionsRepository, ILogger logger)
        {
            _conditionsRepository = conditionsRepository ?? throw new ArgumentNullException(nameof(conditionsRepository));
            Logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _conditionsUpdate = new DelayedAction(ConditionsUpdate, TimeSpan.FromSeconds(4));
            _conditionsRepository.ItemsChanged += ConditionsRepositoryOnItemsChanged;
            ConditionsUpdate();
        }

        public abstract IReadOnlyList<InfoEventBase> CheckConditions(IReadOnlyList<AnalyticsEvent> events,
            Lazy<IReadOnlyList<ChannelsGroup>> channelsGroups, int channelID);

        /// <summary>
        /// Called after Conditions has been read anew.
        /// </summary>
        protected abstract void ConditionsUpdated();

        /// <summary>
        /// A failed read is logged and keeps the conditions read before.
        /// </summary>
        private async void ConditionsUpdate()
        {
            try
            {
                Conditions = await _conditionsRepository.ReadAllAsync(_lifetime.Token);
                ConditionsUpdated();
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Alarm conditions reading failed.");
            }
        }

        private void ConditionsRepositoryOnItemsChanged(EntityOperation _, AlarmConditionDescription __) => _conditionsUpdate.Invoke();

        public virtual void Dispose()
        {
            _lifetime.Cancel();
            _conditionsRepository.ItemsChanged -= ConditionsRepositoryOnItemsChanged;
            _conditionsUpdate.Dispose();
            _lifetime.Dispose();
        }
    }
}
