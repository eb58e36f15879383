namespace TelreRex.Analytics.Core.Types;

/// <summary>
/// How fast one processor of a channel works.
/// </summary>
public sealed class ProcessorStatus
{
    public ulong TotalFrameCount { get; set; }
    public TimeSpan AverageProcessingTime { get; set; }
    public int ProcessedFrameCount { get; set; }
    public double ProcessedFrameRate { get; set; }
    public double PassedThroughFrameRate { get; set; }
    public int DroppedFrameCount { get; set; }
    public int FPS { get; set; }
    public int FrameWidth { get; set; }
    public int FrameHeight { get; set; }
}
