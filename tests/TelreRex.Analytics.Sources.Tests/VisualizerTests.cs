using System.Drawing;
using System.Runtime.InteropServices;
using TelreRex.Analytics.Core;
using DetectorSettings = TelreRex.Analytics.SDK.DetectorSettings;
using CrossLineDetectorSettings = TelreRex.Analytics.SDK.CrossLineDetectorSettings;
using Polyline = TelreRex.Analytics.SDK.Polyline;

namespace TelreRex.Analytics.Sources.Tests;

public class VisualizerTests
{
    private static RasterImage BlackPicture()
    {
        var image = RasterImage.CreateBgr24(160, 120);
        Marshal.Copy(new byte[image.Data.Size], 0, image.DataPtr, image.Data.Size);
        return image;
    }

    private static (byte B, byte G, byte R) Pixel(RasterImage image, int x, int y)
    {
        var at = y * image.Stride0 + x * 3;
        return (Marshal.ReadByte(image.Plane0, at), Marshal.ReadByte(image.Plane0, at + 1), Marshal.ReadByte(image.Plane0, at + 2));
    }

    private static FrameResult Result(RasterImage image, params AnalyticsEvent[] events) =>
        new(new VideoFrame(image), true, Array.Empty<AnalyticsObject>(), events);

    [Fact]
    public void A_line_crossing_is_drawn_on_the_rule_line_and_an_event_around_its_region()
    {
        var visualizer = Plugins.Factory().CreateVisualizer();
        visualizer.Initialize(new DetectorSettings[]
        {
            new CrossLineDetectorSettings { Lines = new List<Polyline> { new() { Points = new List<PointF> { new(0.1f, 0.5f), new(0.9f, 0.5f) } } } },
        });
        var image = BlackPicture();

        visualizer.Visualize(image, Result(image,
            new LineCrossedInEvent { LineID = 0 },
            new MotionDetectedEvent { Region = new RectangleF(0.25f, 0.25f, 0.5f, 0.5f) }));

        Assert.Equal((255, 191, 0), Pixel(image, 80, 60));
        Assert.Equal((0, 0, 255), Pixel(image, 80, 29));
        Assert.Equal((0, 0, 0), Pixel(image, 80, 45));
    }

    [Fact]
    public void A_heat_map_update_is_laid_over_later_pictures()
    {
        var visualizer = Plugins.Factory().CreateVisualizer();
        visualizer.Initialize(Array.Empty<DetectorSettings>());
        var heat = new HeatMapUpdateEvent { Data = new HeatMapData { Width = 2, Height = 2, Data = new[] { 1f, 1f, 1f, 1f } } };

        visualizer.DebugVisualize(BlackPicture(), Result(BlackPicture(), heat));
        var later = BlackPicture();
        visualizer.DebugVisualize(later, Result(later));

        Assert.NotEqual((0, 0, 0), Pixel(later, 150, 110));
    }
}
