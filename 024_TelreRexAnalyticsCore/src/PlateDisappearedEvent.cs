/*
 * Marker object event for a plate disappearing; it adds no data.
 */
namespace TelreRex.Analytics.Core
{
    public class PlateDisappearedEvent : ObjectRelatedEvent
    {
    }
}
