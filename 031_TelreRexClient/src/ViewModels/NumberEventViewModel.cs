using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// A plate or wagon number event. Number, Direction and State are read from (and Number
    /// written to) the event, so an update of the event shows through them.
    /// </summary>
    public abstract class NumberEventViewModel : TextEventViewModel
    {
        protected NumberEventViewModel(NumberDetectedEvent @event, MeasurementUnitsSettings unitsSettings)
            : base(@event, unitsSettings, @event.Confidence)
        {
        }

        private NumberDetectedEvent NumberEvent => (NumberDetectedEvent)Event;

        public override string Number
        {
            get => NumberEvent.Number;
            protected set => NumberEvent.Number = value;
        }

        public MoveDirection Direction => NumberEvent.Direction;

        public RecognitionState State => NumberEvent.State;

        public override bool WasEdited => NumberEvent.WasEdited;
    }
}
