/*
 * Gives each event tied to an object one BaseObject with the same id, placed at the event region
 * shifted by 30 on both axes and passed through ImageHelper.Inflate with 0.2; other events yield
 * no objects.
 */
using System.Drawing;
using TelreRex.Analytics.Core;

namespace TelreRex.Analytics.Sources;

class RandomRoomControlObjects : IRandomObjectsGenerator
{
    public IReadOnlyList<AnalyticsObject> CreateObjects(AnalyticsEvent analyticsEvent)
    {
        if (analyticsEvent is not ObjectRelatedEvent ore) return Array.Empty<AnalyticsObject>();

        RectangleF rect = ore.Region;
        rect.Offset(30, 30);
        rect = ImageHelper.Inflate(rect, 0.2f);

        return new []
        {
            new BaseObject
            {
                ID = ore.ObjectID,
                BoundingBox = rect
            }
        };
    }
}
