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
    /// A code alarm: its condition and alarm code, and the code and channel groups that triggered
    /// it, named through the dictionaries.
    /// </summary>
    public class CodeAlarmViewModel : NotifyObject
    {
        private IReadOnlyList<CodesGroup> _codesGroups = [];
        private IReadOnlyList<ChannelsGroup> _channelsGroups = [];

        public CodeAlarmViewModel(CodeAlarmEvent alarmEvent)
        {
            AlarmEvent = alarmEvent ?? throw new ArgumentNullException(nameof(alarmEvent));
        }

        public CodeAlarmEvent AlarmEvent { get; }

        public AlarmConditionDescription Condition => AlarmEvent.CodeAlarmCondition;

        public AlarmCodeDescription Code => AlarmEvent.AlarmCode;

        public IReadOnlyList<CodesGroup> CodesGroups
        {
            get => _codesGroups;
            private set => SetProperty(ref _codesGroups, value);
        }

        public IReadOnlyList<ChannelsGroup> ChannelsGroups
        {
            get => _channelsGroups;
            private set => SetProperty(ref _channelsGroups, value);
        }

        /// <summary>
        /// Groups that the dictionaries do not know (or fail to fetch) are left out.
        /// </summary>
        public async Task SetSpecificPropertiesAsync(IChannelGroupsDictionaryService channelGroupsDictionaryService,
            ICodeGroupsDictionaryService codeGroupsDictionaryService)
        {
            var source = AlarmEvent.OriginalSource;
            var channelsGroups = await AlarmEvent.TriggeredChannelsGroups
                .Select(x => channelGroupsDictionaryService.GetChannelGroupsAsync(x, source))
                .InCompletionOrder().LoadAsync(CancellationToken.None).ConfigureAwait(false);
            var codesGroups = await AlarmEvent.TriggeredCodesGroups
                .Select(x => codeGroupsDictionaryService.GetCodeGroupsAsync(x, source))
                .InCompletionOrder().LoadAsync(CancellationToken.None).ConfigureAwait(false);

            ChannelsGroups = channelsGroups;
            CodesGroups = codesGroups;
        }
    }
}
