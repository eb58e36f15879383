using System.Drawing;
using TelreRex.Analytics.Core;

namespace TelreRex.Analytics.Sources.RandomDemo;

/// <summary>
/// Builds the single object box shown for an object-related event; any other event gets an empty
/// list.
/// </summary>
internal class RandomRoomControlObjects : IRandomObjectsGenerator
{
    public IReadOnlyList<AnalyticsObject> CreateObjects(AnalyticsEvent analyticsEvent)
    {
        if (analyticsEvent is not ObjectRelatedEvent e)
            return [];
        
        // Region is a struct copy, so growing bb leaves the event's own region
        // untouched.
        var bb = e.Region;
        bb = bb.Inflate(.2f);
        AnalyticsObject[] objects = new[] { new BaseObject { ID = e.ObjectID, BoundingBox = bb } };
        return objects;
    }
}
