/*
 * Per-processor statistics: average processing time, processed, total and dropped frame counts,
 * processed and passed-through frame rates, frame size and FPS. Every property raises a change
 * notification through RaisePropertyChanged. No value is derived from another, so each must be
 * filled in separately.
 */
using System;
using TelreRex.Analytics.SDK;

namespace ConfigGUI.ViewModel.EditChannelModules.Statistic;

public sealed class ProcessorStatus : NotifyObject
{
    private TimeSpan _averageProcessingTime;
    private int _processedFrameCount;
    private double _processedFrameRate;
    private double _passedThroughFrameRate;
    /// <summary>
    /// The total frame count is a ulong while the other counters are ints, so only this one can
    /// hold counts beyond int.MaxValue.
    /// </summary>
    private ulong _totalFrameCount;
    private int _droppedFrameCount;
    /// <summary>
    /// Frame size is kept as two separate int properties rather than one size value.
    /// </summary>
    private int _frameWidth;
    private int _frameHeight;
    private int _fps;

    public TimeSpan AverageProcessingTime
    {
        get => _averageProcessingTime;
        set => RaisePropertyChanged(ref _averageProcessingTime, value);
    }

    public int ProcessedFrameCount
    {
        get => _processedFrameCount;
        set => RaisePropertyChanged(ref _processedFrameCount, value);
    }
    public double ProcessedFrameRate
    {
        get => _processedFrameRate;
        set => RaisePropertyChanged(ref _processedFrameRate, value);
    }

    public double PassedThroughFrameRate
    {
        get => _passedThroughFrameRate;
        set => RaisePropertyChanged(ref _passedThroughFrameRate, value);
    }

    public ulong TotalFrameCount
    {
        get => _totalFrameCount;
        set => RaisePropertyChanged(ref _totalFrameCount, value);
    }

    public int DroppedFrameCount
    {
        get => _droppedFrameCount;
        set => RaisePropertyChanged(ref _droppedFrameCount, value);
    }

    public int FrameWidth
    {
        get => _frameWidth;
        set => RaisePropertyChanged(ref _frameWidth, value);
    }

    public int FrameHeight
    {
        get => _frameHeight;
        set => RaisePropertyChanged(ref _frameHeight, value);
    }

    public int FPS
    {
        get => _fps;
        set => RaisePropertyChanged(ref _fps, value);
    }
}
