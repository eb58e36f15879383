/*
 * Analytics object that records the id and class type of its source object.
 */
namespace TelreRex.Analytics.Core;

public class GeneratedObject : AnalyticsObject
{
    public Guid OrigID { get; set; }

    public ObjectClassType OrigClassType { get; set; }
}
