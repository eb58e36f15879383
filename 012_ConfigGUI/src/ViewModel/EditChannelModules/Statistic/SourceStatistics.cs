/*
 * Decoder and input statistics for a channel's video source, with a change notification on every
 * property set. Frame counts, rates, reconnects, queue length, lag and drop indicators are stored
 * as given. Only DecoderHasProblem is derived, from the average decoding time and the source frame
 * rate, and the two setters that feed it also announce its change.
 */
using System;

namespace ConfigGUI.ViewModel.EditChannelModules.Statistic;

public sealed class SourceStatistics : NotifyObject
{
    private int _countQueue;
    private TimeSpan _realTimeLag;
    private int _countReconnect;
    private TimeSpan _averageTimeDecoding;
    private double _framesInSecond;
    private int _sourceFramesInSecond;
    private int _countDisposedFrames;
    private int _countFrames;
    private int _framesDroppedPerInterval;
    private bool _hasDroppedFramesOnMultipleInterval;

    public int CountFrames
    {
        get => _countFrames;
        set => RaisePropertyChanged(ref _countFrames, value);
    }

    public int CountDisposedFrames
    {
        get => _countDisposedFrames;
        set => RaisePropertyChanged(ref _countDisposedFrames, value);
    }

    public double FramesInSecond
    {
        get => _framesInSecond;
        set => RaisePropertyChanged(ref _framesInSecond, value);
    }

    public int SourceFramesInSecond
    {
        get => _sourceFramesInSecond;
        set
        {
            // DecoderHasProblem is computed rather than stored, so it gets its own notification
            // whenever either of its inputs is set.
            RaisePropertyChanged(ref _sourceFramesInSecond, value);
            OnPropertyChanged(nameof(DecoderHasProblem));
        }
    }
    public TimeSpan AverageTimeDecoding
    {
        get => _averageTimeDecoding;
        set
        {
            RaisePropertyChanged(ref _averageTimeDecoding, value);
            OnPropertyChanged(nameof(DecoderHasProblem));
        }
    }

    public int CountReconnect
    {
        get => _countReconnect;
        set => RaisePropertyChanged(ref _countReconnect, value);
    }

    public TimeSpan RealTimeLag
    {
        get => _realTimeLag;
        set => RaisePropertyChanged(ref _realTimeLag, value);
    }

    public int CountQueue
    {
        get => _countQueue;
        set => RaisePropertyChanged(ref _countQueue, value);
    }

    public int FramesDroppedPerInterval
    {
        get => _framesDroppedPerInterval;
        set => RaisePropertyChanged(ref _framesDroppedPerInterval, value);
    }

    public bool HasDroppedFramesOnMultipleInterval
    {
        get => _hasDroppedFramesOnMultipleInterval;
        set => RaisePropertyChanged(ref _hasDroppedFramesOnMultipleInterval, value);
    }

    /// <summary>
    /// True when decoding one second of source frames takes more than a second. For example, 50 ms
    /// × 25 fps = 1250 &gt; 1000 gives true, and 30 ms × 25 = 750 gives false. Exactly 1000 also
    /// gives false, and a zero frame rate never flags a problem.
    /// </summary>
    public bool DecoderHasProblem => AverageTimeDecoding.TotalMilliseconds * SourceFramesInSecond > 1000;
}
