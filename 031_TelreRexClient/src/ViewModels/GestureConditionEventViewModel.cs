using System.Collections.ObjectModel;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// A gesture condition that fired: the gesture, the condition and the channel groups it fired
    /// in.
    /// </summary>
    public class GestureConditionEventViewModel : AnalyticsEventViewModel
    {
        private PersonGestureClassType _gesture;

        public GestureConditionEventViewModel(GestureConditionEvent @event, MeasurementUnitsSettings unitsSettings,
            AlarmConditionDescription condition, ReadOnlyObservableCollection<ChannelsGroup> triggeredChannelsGroups)
            : base(@event, unitsSettings)
        {
            Condition = condition;
            TriggeredChannelsGroups = triggeredChannelsGroups;
        }

        public AlarmConditionDescription Condition { get; }

        public ReadOnlyObservableCollection<ChannelsGroup> TriggeredChannelsGroups { get; }

        public PersonGestureClassType Gesture
        {
            get => _gesture;
            set => SetProperty(ref _gesture, value);
        }

        public override void Accept(IEventVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
