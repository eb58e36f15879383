/*
 * Decides, per timestamp, whether a frame passes, so that accepted frames stay close to FPS per
 * second. It remembers the last accepted time, the previous timestamp and a carried remainder.
 * Early frames are dropped only when the source runs more than MaxFPSIncrease times faster than
 * the target.
 */
using System;

namespace TelreRex.Analytics.Core;

public class StreamThinner : IStreamThinner
{
    public const double MaxFPSIncrease = 1.33;
    
    public int FPS { get; }
    private readonly TimeSpan _delta;
    private DateTime? _last, _lastFrameTime;
    private TimeSpan _over;

    public StreamThinner(int fps)
    {
        // A non-positive fps makes _delta zero, so every frame passes; 25 fps gives 40 ms.
        FPS = fps > 0 ? fps : int.MaxValue;
        long ticksPerFrame = (long)((TimeSpan.FromMilliseconds(1000).Ticks) / FPS);
        _delta = FPS != int.MaxValue ? TimeSpan.FromTicks(ticksPerFrame) : TimeSpan.Zero;
    }

    public bool Analyze(DateTime timestamp)
    {
        var curFrameDelta = _lastFrameTime.HasValue
            ? timestamp - _lastFrameTime.Value
            : TimeSpan.Zero;
        
        _lastFrameTime = timestamp;

        TimeSpan t = default;
        if (_last.HasValue)
        {
            var delta = timestamp - _last.Value;
            // A backward jump or a repeated timestamp accepts the frame and clears the carry.
            if (delta < TimeSpan.Zero ||  curFrameDelta <= TimeSpan.Zero)
            {
                //reset by time or frameDelta
                _over = TimeSpan.Zero;
                _last = timestamp;
                return true;
            }

            t = delta - _delta + _over;
            if (t < TimeSpan.Zero)
            {
                var diff = t + curFrameDelta;
                var ratio = _delta.TotalMilliseconds / (curFrameDelta.TotalMilliseconds);
                // For example, at 50 fps into 25: the frame at 20 ms gives t = -20, diff = 0 and
                // ratio 2, so it is dropped; the frame at 40 ms passes.
                if (diff <= TimeSpan.Zero && ratio > MaxFPSIncrease)
                {
                    if (diff == TimeSpan.Zero)
                        _over = TimeSpan.Zero;
                    return false;
                }
            }
        }

        if (_delta > TimeSpan.Zero)
        {
#pragma warning disable S2589 // Boolean expressions should not be gratuitous
            // Keeps the carried surplus below one interval: with a 40 ms delta, a t of 60 ms
            // leaves 20 ms.
            while (t >= _delta)
#pragma warning restore S2589 // Boolean expressions should not be gratuitous
                t -= _delta;
        }
        else
            t = TimeSpan.Zero;

        _over = t;
        _last = timestamp;
        return true;
    }
}
