/*
 * Measures the milliseconds between consecutive Update calls and averages them over Interval with
 * IntMovingAverage. GetRateValue turns that average gap into events per second, and returns 0 once
 * updates have stopped for longer than Interval.
 */
namespace TelreRex.Analytics.Core;

public class TimeMovingAverage
{
    private readonly IntMovingAverage _movingAverage;
    private DateTime? _lastTime;

    public TimeSpan Interval { get; }

    public TimeMovingAverage(int secondsInterval) : this(TimeSpan.FromSeconds(secondsInterval))
    {
        
    }

    public TimeMovingAverage(TimeSpan interval)
    {
        Interval = interval;
        _movingAverage = new IntMovingAverage(interval);
    }

    public int Update(DateTime now)
    {
        // The first call has no previous time, so a 0 ms gap enters the average.
        int milliseconds = _lastTime.HasValue ? (int)(now - _lastTime.Value).TotalMilliseconds : 0;
        _lastTime = now;

        return _movingAverage.Update(milliseconds, now);
    }
    
    public int GetValue(DateTime now) => _movingAverage.GetValue(now);

    public double GetRateValue()
    {
        // Compared against DateTime.Now, so the times given to Update are expected to be local
        // clock values.
        int milliseconds = _lastTime.HasValue ? (int)(DateTime.Now - _lastTime!.Value).TotalMilliseconds : 0;
        if(milliseconds > Interval.TotalMilliseconds)
        {
            return 0;
        }
        int value = GetValue(DateTime.Now);
        // For example, an average gap of 40 ms gives 1000 / 40 = 25 per second.
        return value > 0 ? 1000.0 / value : 0;
    }
}
