using System;
using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// A sensor being dragged: what it is and how to take it off the place it was dragged from (a
    /// drop that moves it calls RemoveFromSource).
    /// </summary>
    public abstract class SensorDragInfo
    {
        private readonly Action<SensorDragInfo> _removeFromSource;

        protected SensorDragInfo(IGpioSensor sensor, Action<SensorDragInfo> removeFromSource)
        {
            Sensor = sensor ?? throw new ArgumentNullException(nameof(sensor));
            _removeFromSource = removeFromSource ?? throw new ArgumentNullException(nameof(removeFromSource));
        }

        public IGpioSensor Sensor { get; }

        public Marker Marker => Sensor.Marker;

        public string Name => Sensor.Name;

        public void RemoveFromSource()
        {
            _removeFromSource(this);
        }
    }
}
