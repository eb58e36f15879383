using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// A room-control event (too many or too few objects in a figure) whose repeated detections
    /// join into one chain.
    /// </summary>
    public class FigureEventViewModel : ChainingEventViewModel
    {
        public FigureEventViewModel(AnalyticsEvent @event, MeasurementUnitsSettings unitsSettings, int confidence)
            : base(@event, unitsSettings, confidence)
        {
        }

        public override void Accept(IEventVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
