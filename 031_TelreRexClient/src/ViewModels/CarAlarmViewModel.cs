using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using TelreRex.UICommon;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// A car alarm: its condition, the car that raised it, the car groups that triggered it (those
    /// of the car's groups named in the event) and the triggering channel groups.
    /// </summary>
    public class CarAlarmViewModel : NotifyObject
    {
        private IReadOnlyList<ChannelsGroup> _channelsGroups = [];

        public CarAlarmViewModel(CarAlarmEvent alarmEvent)
        {
            AlarmEvent = alarmEvent ?? throw new ArgumentNullException(nameof(alarmEvent));
            CarGroups = (AlarmEvent.AlarmCar?.Groups ?? [])
                .Where(x => AlarmEvent.TriggeredCarGroups.Contains(x.ID))
                .ToList();
        }

        public CarAlarmEvent AlarmEvent { get; }

        public AlarmConditionDescription Condition => AlarmEvent.CarAlarmCondition;

        public CarProperties Car => AlarmEvent.AlarmCar;

        public IReadOnlyList<CarGroup> CarGroups { get; }

        public IReadOnlyList<ChannelsGroup> ChannelsGroups
        {
            get => _channelsGroups;
            private set => SetProperty(ref _channelsGroups, value);
        }

        /// <summary>
        /// Channel groups that the dictionary does not know (or fails to fetch) are left out.
        /// </summary>
        public async Task SetSpecificPropertiesAsync(IChannelGroupsDictionaryService channelGroupsDictionaryService)
        {
            var source = AlarmEvent.OriginalSource;
            ChannelsGroups = await AlarmEvent.TriggeredChannelsGroups
                .Select(x => channelGroupsDictionaryService.GetChannelGroupsAsync(x, source))
                .InCompletionOrder().LoadAsync(CancellationToken.None).ConfigureAwait(false);
        }
    }
}
