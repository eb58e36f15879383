/*
 * Estimates frames per second: each Update counts one frame, and once more than a second has
 * passed the rate is recomputed and both the count and the stopwatch restart. Reset discards the
 * figure and stops timing.
 */
using System;
using System.Diagnostics;
using JetBrains.Annotations;

namespace TelreRex.Play.Video;

public class VideoStatistic
{
public int Fps { get; set; }
}

[UsedImplicitly]
public class VideoStatisticAccumulator : IVideoStatisticAccumulator, IDisposable
{
private VideoStatistic _currentStatistic = new ();
private Stopwatch _stopwatch;
private int _frameCounter;

public void Dispose ()
{
    _stopwatch?.Stop ();
}

public void Update (IVideoMessage frame)
{
    // The first frame after creation or Reset starts timing and counts as frame one.
    if ( _stopwatch == null )
    {
        _stopwatch = Stopwatch.StartNew ();
        _frameCounter = 0;
    }

    _frameCounter++;
    double elapsed = _stopwatch.ElapsedMilliseconds;
    if ( elapsed > 1000 )
    {
        _currentStatistic.Fps = GetFps (_frameCounter, elapsed);
        _frameCounter = 0;
        _stopwatch.Restart ();
    }
}

public void Reset ()
{
    _currentStatistic = new VideoStatistic ();
    _stopwatch?.Stop ();
    _stopwatch = null;
}

public VideoStatistic GetVideoStatistic ()
{
    return _currentStatistic;
}

private static int GetFps (int frameCount, double elapsed)
{
    // For example, 31 frames over 1033 ms give 31 / 1.033 ≈ 30.01, truncated to 30.
    return (int)( frameCount / ( elapsed / 1000.0 ) );
}
}
