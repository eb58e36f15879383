using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// An operator's change of one person's record in a checkpoint session.
    /// </summary>
    public class ModifyPersonCheckpointEventViewModel : AnalyticsEventViewModel
    {
        public ModifyPersonCheckpointEventViewModel(ModifyPersonCheckpointEvent @event, MeasurementUnitsSettings unitsSettings)
            : base(@event, unitsSettings)
        {
        }

        public PersonCheckpointEvent ChangedEvent => ((ModifyPersonCheckpointEvent)Event).Event;

        public override void Accept(IEventVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
