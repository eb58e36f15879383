/*
 * Draws one frame's analytics events onto the source image through a Mat built over its pixel
 * pointer. Each event first gets its rule geometry from the rules drawer. If the rules drawer
 * reports the event as rule-only, nothing else is drawn for it. Otherwise the event's related
 * object is drawn, or a frame-level marker when no object is found.
 */
using System.Drawing;
using TelreRex.Analytics.Core;
using JetBrains.Annotations;
using OpenCvSharp;
using Point = OpenCvSharp.Point;

namespace TelreRex.Analytics.Sources.Visualizer;

[UsedImplicitly]
public class SceneImageVisualizer : IVisualizer
{
    private readonly RulesDrawer _rulesDrawer = new();
    private readonly FrameEventDrawer _frameEventDrawer = new();
    private readonly RelatedObjectDrawer _relatedObjectDrawer = new();
    private readonly DebugSceneDrawer _drawer = new();
    
    /// <summary>
    /// Only the rules drawer needs detector settings. This must run before Visualize for rules to
    /// appear.
    /// </summary>
    public void Initialize(IReadOnlyList<DetectorSettings> detectors)
    {
        _rulesDrawer.Initialize(detectors);
    }

    public void Visualize([NotNull] RasterImage srcImage, FrameResult frameResult)
    {
        // Drawing goes into the Mat over the image's buffer. Disposing the Mat at the end of the
        // method releases only the Mat header.
        using var img = srcImage.ToMat();
        foreach (var ev in frameResult.Events)
        {
            _rulesDrawer.DrawRules(img, ev, out bool isRuleOnlyEvent);
            if (isRuleOnlyEvent)
                continue;
            
            if (ev is ObjectRelatedEvent objectRelatedEvent)
            {
                // When FindRelatedObject returns null, the event itself is drawn by the frame
                // event drawer instead.
                if (frameResult.FindRelatedObject(objectRelatedEvent) is { } relatedObject)
                    _relatedObjectDrawer.DrawObject(img, objectRelatedEvent, relatedObject);
                else
                    _frameEventDrawer.DrawEvent(img, objectRelatedEvent);
            }
            else if (ev is IFrameEvent frameEvent)
            {
                // An event that is neither object-related nor a frame event gets only its rule
                // drawing.
                _frameEventDrawer.DrawEvent(img, frameEvent);
            }
        }
    }

    public void DebugVisualize(RasterImage srcImage, FrameResult frameResult)
    {
        // This is a separate path that hands the whole frame result to the debug drawer and draws
        // no rules.
        using var img = srcImage.ToMat();
        _drawer.Draw(img, frameResult);
    }
}
