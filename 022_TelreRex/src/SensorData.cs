/*
 * An empty base class; FemtoSensorData derives from it as a sensor reading.
 */
namespace TelreRex
{
    public class SensorData
    {
    }
}
