using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// The end of a checkpoint session.
    /// </summary>
    public class StopPersonCheckpointEventViewModel : AnalyticsEventViewModel
    {
        public StopPersonCheckpointEventViewModel(StopPersonCheckpointEvent @event, MeasurementUnitsSettings unitsSettings)
            : base(@event, unitsSettings)
        {
        }

        public override void Accept(IEventVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
