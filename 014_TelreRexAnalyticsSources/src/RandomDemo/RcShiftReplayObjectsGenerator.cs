/*
 * Turns a shift-detected event into at most one BaseObject carrying its object ID, region and
 * class. Other event types, and events whose anchor vector reports IsEmpty, give an empty list.
 */
using TelreRex.Analytics.Core;

namespace TelreRex.Analytics.Sources.RandomDemo;

public class RcShiftReplayObjectsGenerator : IRandomObjectsGenerator
{
    public IReadOnlyList<AnalyticsObject> CreateObjects(AnalyticsEvent analyticsEvent)
    {
        if(analyticsEvent is not ShiftDetectedEvent shiftEvent)
            return Array.Empty<AnalyticsObject>();
              
        if(shiftEvent.AnchorVector is { IsEmpty: true })
            return Array.Empty<AnalyticsObject>();
        
        var ao = new BaseObject()
        {
            ID = shiftEvent.ObjectID,
            BoundingBox = shiftEvent.Region,
            ClassType = shiftEvent.ClassType,
        };

        return [ao];
    }
}
