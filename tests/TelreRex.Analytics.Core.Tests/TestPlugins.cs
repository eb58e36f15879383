using Microsoft.Extensions.Logging;
using TelreRex.Analytics.Core;
using DetectorSettings = TelreRex.Analytics.SDK.DetectorSettings;

namespace TelreRex.Analytics.Core.Tests;

// The plug-ins that the server finds by name among the loaded assemblies (014's in the server):
// a source of a few blank frames (named so that the statistics read it as a source), a source that blocks in QueryFrame, a processor that reports motion on every frame, and the image
// converter and visualizer that every pipe asks for.

[UriVideoSource("testframes")]
public sealed class CountingFakeSource : IVideoSource
{
    private int _left;

    public CountingFakeSource(Uri uri)
    {
        ConnectionPoint = uri.ToString();
        _left = int.Parse(uri.Host);
    }

    public string ConnectionPoint { get; }
    public string UniqueLocation => ConnectionPoint;
    public bool IsOpen => true;
    public VideoSourceStatistics Statistics { get; } = new(TimeSpan.FromSeconds(5));
    public ILogger Logger { get; set; }

    public VideoFrame QueryFrame()
    {
        if (Interlocked.Decrement(ref _left) < 0)
            return null;
        Statistics.CountFrames++;
        return new VideoFrame(RasterImage.CreateBgr24(16, 16)) { Timestamp = DateTime.Now };
    }

    public void Configure(VideoSourcePreferences preferences) { }
    public void ConfigureAutomation(ChannelAutomationSettings channelAutomation) { }
    public void Dispose() { }
}

/// <summary>
/// A source whose QueryFrame blocks until it is let go, and which tells whether it was disposed inside that call.
/// </summary>
[UriVideoSource("blocking")]
public sealed class BlockingFakeSource : IVideoSource
{
    private volatile bool _inside;

    public BlockingFakeSource(Uri uri) => ConnectionPoint = uri.ToString();

    public ManualResetEventSlim Entered { get; } = new();
    public ManualResetEventSlim Release { get; } = new();
    public bool DisposedInsideQuery { get; private set; }

    public string ConnectionPoint { get; }
    public string UniqueLocation => ConnectionPoint;
    public bool IsOpen => true;
    public VideoSourceStatistics Statistics { get; } = new(TimeSpan.FromSeconds(5));
    public ILogger Logger { get; set; }

    public VideoFrame QueryFrame()
    {
        _inside = true;
        Entered.Set();
        Release.Wait();
        _inside = false;
        return null;
    }

    public void Configure(VideoSourcePreferences preferences) { }
    public void ConfigureAutomation(ChannelAutomationSettings channelAutomation) { }
    public void Dispose() => DisposedInsideQuery |= _inside;
}

[AnalyticsProcessor("TestEngine")]
public sealed class MotionEverywhereProcessor : IAnalyticsProcessor
{
    public ProcessorRequirements Initialize(AnalyticsSettings analyticsSettings) => ProcessorRequirements.None;

    public AnalyticsProcessorResult Process(AnalyzeFrame frame) =>
        new(frame, true, new AnalyticsEvent[] { new MotionDetectedEvent { Intensity = 1, EventTime = frame.SourceFrame.Timestamp } },
            Array.Empty<AnalyticsObject>());

    public void Dispose() { }
}

public sealed class CopyingImageConverter : IImageConverter
{
    public RasterImage Convert(RasterImage srcImage, int width, int height, RasterType rasterType) => srcImage.Clone();
}

public sealed class NoDrawingVisualizer : IVisualizer
{
    public void Initialize(IReadOnlyList<DetectorSettings> detectors) { }
    public void Visualize(RasterImage srcImage, FrameResult frameResult) { }
    public void DebugVisualize(RasterImage srcImage, FrameResult frameResult) { }
}

/// <summary>
/// A consumer of the message bus that keeps what it gets.
/// </summary>
public sealed class CollectingConsumer : IFrameResultProcessor
{
    public List<IBusMessage> Messages { get; } = new();
    public bool OnlyProcessedResults => false;
    public int InboundCapacity => 100;

    public void Process(IBusMessage message)
    {
        lock (Messages)
            Messages.Add(message);
    }
}
