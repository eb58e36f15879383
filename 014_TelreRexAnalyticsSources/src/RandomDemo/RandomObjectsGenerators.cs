/*
 * Turns a generated event into the objects reported alongside it. Both generators return nothing
 * unless the event is an ObjectRelatedEvent; otherwise they return one BaseObject sharing the
 * event's ObjectID. The face variant changes the box through its helper, while the base-control
 * variant keeps the event region as is.
 */
using TelreRex.Analytics.Core;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace TelreRex.Analytics.Sources.RandomDemo;

/// <summary>
/// Derives a face box from the event region: it is passed to ImageHelper.Inflate with 0.2.
/// </summary>
public class RandomFakeFaceObjects : IRandomObjectsGenerator
{
    public IReadOnlyList<AnalyticsObject> CreateObjects(AnalyticsEvent analyticsEvent)
    {
        if (analyticsEvent is not ObjectRelatedEvent frameEvent)
            return Array.Empty<AnalyticsObject>();

        var faceRect = frameEvent.Region;
        faceRect = ImageHelper.Inflate(faceRect, 0.2f);

        return new AnalyticsObject[]
        {
            new BaseObject
            {
                ID = frameEvent.ObjectID,
                BoundingBox = faceRect
            }
        };
    }
}

/// <summary>
/// Shared by the coveralls, protective-equipment, item and safety event generators.
/// </summary>
public class BaseControlObjectsGenerator : IRandomObjectsGenerator
{
    public IReadOnlyList<AnalyticsObject> CreateObjects(AnalyticsEvent analyticsEvent)
    {
        if (analyticsEvent is not ObjectRelatedEvent frameEvent)
            return Array.Empty<AnalyticsObject>();

        // The faceRect name is kept here, but the region belongs to any control event.
        var faceRect = frameEvent.Region;

        return new AnalyticsObject[]
        {
            new BaseObject
            {
                ID = frameEvent.ObjectID,
                BoundingBox = faceRect
            }
        };
    }
}
