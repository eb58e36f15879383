/*
 * Fires when a frame contains any DeviceInactiveEvent, with no further filter.
 */
namespace TelreRex.Analytics.Core
{
    public class DeviceInactivatedTrigger : AnalyticsEventTrigger<DeviceInactiveEvent>
    {
    }
}
