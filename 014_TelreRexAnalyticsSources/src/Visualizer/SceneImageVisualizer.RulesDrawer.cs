/*
 * Holds rule geometry taken from detector settings and draws the rule an event refers to.
 * Initialize must run before DrawRules, otherwise every list is empty and nothing is drawn.
 * Line-crossing and intrusion events get their rule drawn but still report false, so the caller
 * goes on to draw the object. An activity event reports true when its region is drawn, which tells
 * the caller to skip any further drawing for that event.
 */
using TelreRex.Analytics.Core;
using JetBrains.Annotations;
using OpenCvSharp;
using Polygon = TelreRex.Analytics.SDK.Polygon;
using Polyline = TelreRex.Analytics.SDK.Polyline;

namespace TelreRex.Analytics.Sources.Visualizer;

internal partial class RulesDrawer
{
    [NotNull]
    private IReadOnlyList<Polyline> _lines = Array.Empty<Polyline>();
    [NotNull]
    private IReadOnlyList<Polygon> _regions = Array.Empty<Polygon>();
    [NotNull]
    private IReadOnlyList<Polygon> _activityRegions = Array.Empty<Polygon>();

    public void Initialize(IReadOnlyList<DetectorSettings> detectors)
    {
        foreach (var detector in detectors)
        {
            // Each matching detector replaces the earlier list for its kind, so the last detector
            // of each kind wins. A null Lines or Areas resets that list to empty.
            if (detector is CrossLineDetectorSettings line)
                _lines = line.Lines?.ToArray() ?? Array.Empty<Polyline>();
            else if (detector is IntrusionDetectorSettings area)
                _regions = area.Areas?.ToArray() ?? Array.Empty<Polygon>();
            else if (detector is BaseActivityDetectorSettings bad)
                _activityRegions = bad.Areas?.ToArray() ?? Array.Empty<Polygon>();
        }
    }

    public void DrawRules([NotNull] Mat img, [NotNull] AnalyticsEvent analyticsEvent, out bool isRuleOnlyEvent)
    {
        // Every event outside the activity branch, and any activity event whose region can't be
        // drawn, leaves this false.
        isRuleOnlyEvent = false;
        switch (analyticsEvent)
        {
            case LineEvent lineEvent:
                // Other line event types fall through without drawing.
                if (CanDrawLineEvent(lineEvent))
                    DrawLineEvent(img, lineEvent);
                break;
            case AreaEvent areaEvent:
                if (CanDrawAreaEvent(areaEvent))
                    DrawAreaEvent(img, areaEvent);
                break;
            case ActivityEvent activityEvent:
                isRuleOnlyEvent = DrawActivityEvent(img, activityEvent);
                break;
        }
    }

    private static bool CanDrawLineEvent(LineEvent lineEvent) => 
        lineEvent is LineCrossedInEvent or LineCrossedOutEvent;
    
    private static bool CanDrawAreaEvent(AreaEvent areaEvent) => 
        areaEvent is IntrusionEnteredEvent or IntrusionExitedEvent;
    
    private bool DrawLineEvent(Mat img, LineEvent lineEvent)
    {
        // LineID is used as a zero-based index into the stored lines. An id of 1 draws the second
        // polyline, and an out-of-range id draws nothing.
        int lineId = lineEvent.LineID;
        var line = _lines.TryGet(lineId);
        // A polyline needs at least two points. A null Points list makes the comparison false.
        if (line is not null && line.Points?.Count >= 2)
        {
            img.DrawPolyline(line.Points, RuleColor, 2);
            return true;
        }
        
        return false;
    }

    private bool DrawAreaEvent(Mat img, AreaEvent areaEvent)
    {
        int areaId = areaEvent.AreaID;
        var area = _regions.TryGet(areaId);
        // A polygon needs at least three points to be drawn.
        if (area is not null && area.Points?.Count >= 3)
        {
            img.DrawPolygon(area.Points, RuleColor, 2);
            return true;
        }

        return false;
    }

    private bool DrawActivityEvent(Mat img, ActivityEvent activityEvent)
    {
        // ObjectNumber is used as a zero-based index into the activity regions.
        int activityRegionId = activityEvent.ObjectNumber;
        var area = _activityRegions.TryGet(activityRegionId);
        if (area is not null && area.Points?.Count >= 3)
        {
            img.DrawPolygon(area.Points, RuleColor, 2);
            return true;
        }

        return false;
    }
}
