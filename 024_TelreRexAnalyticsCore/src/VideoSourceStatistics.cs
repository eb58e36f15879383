using System;

namespace TelreRex.Analytics.Core;

/// <summary>
/// What a video source counts while it runs; the source refreshes its rates once per period.
/// </summary>
public class VideoSourceStatistics
{
    public VideoSourceStatistics(TimeSpan period)
    {
        Milliseconds = period.TotalMilliseconds;
    }

    /// <summary>
    /// The period, in milliseconds, over which the rates are taken.
    /// </summary>
    public double Milliseconds { get; }

    public long CountFrames { get; set; }
    public int FramesInSecond { get; set; }
    public double FramesInSecondFractional { get; set; }
    public int SourceFramesInSecond { get; set; }
    public TimeSpan AverageTimeDecoding { get; set; }
    public TimeSpan RealTimeLag { get; set; }
    public int CountReconnect { get; set; }
    public int CountQueue { get; set; }
    public int CountDisposedFrames { get; set; }

    /// <summary>
    /// Sets the rates to zero, keeping the counts.
    /// </summary>
    public void Zero()
    {
        FramesInSecond = 0;
        FramesInSecondFractional = 0;
        SourceFramesInSecond = 0;
        AverageTimeDecoding = TimeSpan.Zero;
        RealTimeLag = TimeSpan.Zero;
    }

    /// <summary>
    /// Starts over: rates and counts.
    /// </summary>
    public void Clear()
    {
        Zero();
        CountFrames = 0;
        CountReconnect = 0;
        CountQueue = 0;
        CountDisposedFrames = 0;
    }
}
