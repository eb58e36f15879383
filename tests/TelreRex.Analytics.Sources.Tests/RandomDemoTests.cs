using TelreRex.Analytics.Core;
using CrossLineDetectorSettings = TelreRex.Analytics.SDK.CrossLineDetectorSettings;
using DetectorSettings = TelreRex.Analytics.SDK.DetectorSettings;
using HumanDetectorSettings = TelreRex.Analytics.SDK.HumanDetectorSettings;
using SDK = TelreRex.Analytics.SDK;
using TelreRex.Analytics.Sources.RandomDemo;

namespace TelreRex.Analytics.Sources.Tests;

public class RandomDemoTests
{
    private static readonly DateTime Start = new(2026, 1, 1, 12, 0, 0);

    [Fact]
    public void Each_detector_gives_its_demo_events_once_a_period_of_frame_time()
    {
        using var processor = Plugins.Factory().CreateAnalyticsProcessor("RandomDemo");
        processor.Initialize(new AnalyticsSettings
        {
            Detectors = new DetectorSettings[] { new CrossLineDetectorSettings(), new HumanDetectorSettings() },
        });
        IReadOnlyList<AnalyticsEvent> At(double seconds) => processor.Process(new AnalyzeFrame(
            new VideoFrame(RasterImage.CreateBgr24(16, 16)) { Timestamp = Start.AddSeconds(seconds) }, true)).Events;

        var first = At(0);
        Assert.Equal(2, first.Count);
        Assert.Contains(first, e => e is LineCrossedEvent);
        Assert.Contains(first, e => e is HumanDetectedEvent { ClassType: ObjectClassType.Human });
        // RandomDemoSettings.json beside the program: a period of 10 s, which must have passed.
        Assert.Empty(At(5));
        Assert.Empty(At(10));
        Assert.Equal(2, At(11).Count);
    }

    [Fact]
    public void A_motion_class_the_demo_does_not_draw_gives_unclassified_events()
    {
        var motion = new RcMotionEventGenerator(new SDK.RcNeuroMotionDetectorSettings { Classes = SDK.ObjectClassType.Human });

        Assert.Equal(ObjectClassType.Unclassified, ((MotionDetectedEvent)motion.Create(Start)).ClassType);
    }

    [Fact]
    public void All_body_parts_give_an_event_of_each_part()
    {
        var safety = new SafetyControlEventGenerator(new SDK.SafetyDetectorSettings
        {
            Parts = SDK.BodyPart.Hands | SDK.BodyPart.Legs | SDK.BodyPart.Body | SDK.BodyPart.Head,
        });

        var parts = Enumerable.Range(0, 100).Select(_ => safety.Create(Start).GetType()).Distinct();
        Assert.Equal(new[] { typeof(ArmUnsafeEvent), typeof(BodyUnsafeEvent), typeof(HeadUnsafeEvent), typeof(LegUnsafeEvent) },
            parts.OrderBy(t => t.Name));
    }
}
