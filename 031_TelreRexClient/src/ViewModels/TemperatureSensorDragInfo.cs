using System;
using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels
{
    public sealed class TemperatureSensorDragInfo : SensorDragInfo
    {
        private TemperatureSensorDragInfo(IGpioSensor sensor, Action<SensorDragInfo> removeFromSource) : base(sensor, removeFromSource)
        {
        }

        public static TemperatureSensorDragInfo CreateFrom(IGpioSensor sensor, Action<SensorDragInfo> removeFromSource)
        {
            return new TemperatureSensorDragInfo(sensor, removeFromSource);
        }
    }
}
