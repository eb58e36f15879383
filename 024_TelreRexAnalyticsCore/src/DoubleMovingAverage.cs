/*
 * Averages double samples over a time window: the result is the arithmetic mean of the samples the
 * base class passes in, or 0 when there are none.
 */
namespace TelreRex.Analytics.Core;

public class DoubleMovingAverage : MovingAverageBase<double>
{
    public DoubleMovingAverage(int secondsInterval) : this(TimeSpan.FromSeconds(secondsInterval))
    {
        
    }

    public DoubleMovingAverage(TimeSpan interval) : base(interval)
    {
        
    }

    protected override double CalcAverage(IReadOnlyCollection<(DateTime Time, double Value)> valueTuples)
    {
        if(valueTuples.Count == 0)
        {
            return 0;
        }
        
        var sumValue = valueTuples!.Sum(item => item.Value);
        // For example, samples 2, 4 and 9 give 15 / 3 = 5.
        return sumValue / valueTuples.Count;
    }
}
