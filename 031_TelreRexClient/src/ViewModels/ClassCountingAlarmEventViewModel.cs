using System;
using System.Threading.Tasks;
using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// A class-counting alarm: the counted value against the condition's value, with the condition
    /// it broke once that is known.
    /// </summary>
    public class ClassCountingAlarmEventViewModel : MultiCameraEventViewModel
    {
        private ClassCountingConditionViewModel _conditionInfo;

        public ClassCountingAlarmEventViewModel(ClassCountingAlarmEvent @event, MeasurementUnitsSettings unitsSettings)
            : base(@event, unitsSettings)
        {
        }

        private ClassCountingAlarmEvent AlarmEvent => (ClassCountingAlarmEvent)Event;

        public int Value => AlarmEvent.Value;

        public int ConditionValue => AlarmEvent.ConditionValue;

        public TimeSpan TrackingTime => AlarmEvent.TrackingTime;

        public ClassCountingConditionViewModel ConditionInfo
        {
            get => _conditionInfo;
            private set => SetProperty(ref _conditionInfo, value);
        }

        public void UpdateConditionInfo(ClassCountingConditionViewModel conditionInfo)
        {
            ConditionInfo = conditionInfo;
        }

        /// <summary>
        /// Opens ev, one of this alarm's events; next and previous step through Events.
        /// </summary>
        public ExpandEventParameter GetExpandedParameter(AnalyticsEventViewModel ev)
        {
            var index = Events.IndexOf(ev);
            return new ExpandEventParameter(ev,
                () => Task.FromResult(Events[++index]),
                () => Task.FromResult(Events[--index]),
                () => index + 1 < Events.Count,
                () => index > 0,
                () => Events.Count,
                item => index = Events.IndexOf((AnalyticsEventViewModel)item));
        }

        public override void Accept(IEventVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
