using System;
using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// An event that reports a measured count (Value) over a tracking time.
    /// </summary>
    public abstract class ValuedEventViewModel : AnalyticsEventViewModel
    {
        protected ValuedEventViewModel(AnalyticsEvent @event, MeasurementUnitsSettings unitsSettings, int value, TimeSpan trackingTime)
            : base(@event, unitsSettings)
        {
            Value = value;
            TrackingTime = trackingTime;
        }

        public int Value { get; }

        public TimeSpan TrackingTime { get; }
    }
}
