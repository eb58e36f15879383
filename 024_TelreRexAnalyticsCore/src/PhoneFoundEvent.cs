/*
 * Marker event type for a found phone; it adds nothing to ItemFoundEvent.
 */
namespace TelreRex.Analytics.Core
{
    public class PhoneFoundEvent : ItemFoundEvent
    {
    }
}
