/*
 * Object event for a detected item, carrying a float confidence value.
 */
namespace TelreRex.Analytics.Core
{
    public class ItemFoundEvent : ObjectRelatedEvent
    {
        public float ItemConfidence { get; set; }
    }
}
