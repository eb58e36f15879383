using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// Objects of a class counted above (or below) the allowed number.
    /// </summary>
    public class MaxClassViolatedEventViewModel : ValuedEventViewModel
    {
        public MaxClassViolatedEventViewModel(ClassViolatedEvent @event, MeasurementUnitsSettings unitsSettings)
            : base(@event, unitsSettings, @event.Value, @event.TrackingTime)
        {
        }

        public override void Accept(IEventVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
