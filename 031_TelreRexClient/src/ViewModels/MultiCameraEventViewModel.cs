using System.Collections.ObjectModel;
using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// An event of several cameras: the alarm that groups the events (the cameras' notifications)
    /// which share its ID.
    /// </summary>
    public abstract class MultiCameraEventViewModel : AnalyticsEventViewModel
    {
        protected MultiCameraEventViewModel(AnalyticsEvent @event, MeasurementUnitsSettings unitsSettings)
            : base(@event, unitsSettings)
        {
        }

        public ObservableCollection<AnalyticsEventViewModel> Events { get; } = new();

        public override void AddEvent(AnalyticsEventViewModel ev)
        {
            Events.Add(ev);
        }
    }
}
