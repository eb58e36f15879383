namespace TelreRex.Analytics.Core.Types;

/// <summary>
/// The counts and rates a video source reports.
/// </summary>
public sealed class TelreRexSourceStatistics
{
    public TimeSpan AverageTimeDecoding { get; set; }
    public int CountDisposedFrames { get; set; }
    public int CountFrames { get; set; }
    public int CountQueue { get; set; }
    public int CountReconnect { get; set; }
    public int FramesInSecond { get; set; }
    public double FramesInSecondFractional { get; set; }
    public int SourceFramesInSecond { get; set; }
    public TimeSpan RealTimeLag { get; set; }
    public int FramesDroppedPerInterval { get; set; }
    public bool HasDroppedFramesOnMultipleInterval { get; set; }
}
