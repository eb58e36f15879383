using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// A scene event (smoke, fire) whose repeated detections join into one chain.
    /// </summary>
    public class UnionEventViewModel : ChainingEventViewModel
    {
        public UnionEventViewModel(AnalyticsEvent @event, MeasurementUnitsSettings unitsSettings, int confidence)
            : base(@event, unitsSettings, confidence)
        {
        }

        public override void Accept(IEventVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
