/*
 * Fires when a frame contains any DeviceActiveEvent, with no further filter.
 */
namespace TelreRex.Analytics.Core
{
    public class DeviceActivatedTrigger : AnalyticsEventTrigger<DeviceActiveEvent>
    {
    }
}
