/*
 * Specializes the alarm event checker for license plate recognition. Each recognized plate event
 * is matched by car ID to a cached list of cars, those cars' groups are tested against the
 * conditions, and each hit becomes an AutoAlarmEvent. The car cache is filled once on
 * construction. It is refreshed through the base class's delayed item update whenever the license
 * plate repository reports car changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;

namespace TelreRex.Analytics.Core.AlarmEvents
{
    public sealed class AutoAlarmEventsChecker : AlarmEventsCheckerBase<LicensePlateCondition,
                                                                         CarProperties,
                                                                         CarGroup,
                                                                         LicensePlateRecognizedEvent,
                                                                         AutoAlarmEvent>
    {
        [NotNull]
        private readonly ILicensePlateRepository _licensePlateRepository;

        /// <summary>
        /// GetItems reads this snapshot; ItemsUpdate replaces it as a whole, and it stays empty
        /// until the first read completes.
        /// </summary>
        private IReadOnlyList<CarProperties> _autos = Array.Empty<CarProperties>();

        public AutoAlarmEventsChecker([NotNull] ILicensePlateRepository licensePlateRepository,
                                      [NotNull] IRepository<LicensePlateCondition, AlarmConditionDescription> alarmConditionRepository,
                                      [NotNull] ILogger<AutoAlarmEventsChecker> logger) :

            base(alarmConditionRepository, logger)
        {
            _licensePlateRepository = licensePlateRepository ?? throw new ArgumentNullException(nameof(licensePlateRepository));

            // The base constructor has already started loading conditions; this starts the car
            // load before subscribing to car changes.
            ItemsUpdate();

            _licensePlateRepository.CarItemsChanged += LicensePlateRepositoryOnCarItemsChanged;
        }

        public override void Dispose()
        {
            // The handler calls _itemsUpdate, so detaching it before base.Dispose removes it
            // before the base class disposes that action.
            _licensePlateRepository.CarItemsChanged -= LicensePlateRepositoryOnCarItemsChanged;

            base.Dispose();
        }

        private void LicensePlateRepositoryOnCarItemsChanged() => _itemsUpdate.Invoke();

        protected override async void ItemsUpdate()
        {
            try
            {
                // GetItemGroups reads auto.Groups from these results, which are requested with
                // "groups".
                _autos = await _licensePlateRepository.GetAllCarsAsync(new[] { "groups" }, 
                                                                       Lifetime.Token);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, nameof(_licensePlateRepository) + "." + nameof(_licensePlateRepository.GetAllCarsAsync) + "() failed.");
                // On failure the cache is emptied rather than kept, so events match no cars until
                // a later refresh succeeds.
                _autos = Array.Empty<CarProperties>();
            }
        }

        protected override List<CarProperties> GetItems(LicensePlateRecognizedEvent ev)
        {
            // Matches cached cars by the event car's ID; the null-conditional keeps an event
            // without a Car from throwing.
            return _autos.Where(auto => auto.ID == ev.Car?.ID).ToList();
        }

        protected override List<CarGroup> GetItemGroups(IReadOnlyList<CarProperties> autos)
        {
            // Flattens every matched car's Groups without removing duplicates; for example, cars
            // in groups [A, B] and [B] give [A, B, B].
            return autos.SelectMany(auto => auto.Groups).ToList();
        }

        protected override AutoAlarmEvent CreateEvent(AlarmConditionDescription alarmCondition,
                                                      DateTime eventTime, 
                                                      LicensePlateRecognizedEvent causeEvent,
                                                      CarProperties auto,
                                                      int channelID,
                                                      IReadOnlyList<CarGroup> triggeredObjectsGroups,
                                                      IReadOnlyList<ChannelsGroup> triggeredChannelsGroups)
        {
            return new AutoAlarmEvent(alarmCondition, eventTime, causeEvent, auto, channelID, triggeredObjectsGroups, triggeredChannelsGroups);
        }

        protected override bool TryCreateChecker(LicensePlateCondition condition, 
                                                 AlarmCheckerBase<CarGroup>.IParseErrorsReporter reporter, 
                                                 out AlarmCheckerBase<CarGroup> alarmChecker)
        {
            alarmChecker = AutoAlarmChecker.TryCreate(condition, reporter);

            // A null result means the expression failed to parse, and the base class then skips
            // this condition.
            return alarmChecker != null;
        }
    }
}
