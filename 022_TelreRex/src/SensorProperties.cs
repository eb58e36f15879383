/*
 * Sensor descriptors; the temperature subclass adds no members and works as a type marker.
 */
namespace TelreRex
{
    public abstract class SensorProperties
    {
        protected SensorProperties()
        {
        }
    }

    public class TemperatureSensorProperties : SensorProperties
    {
    }
}
