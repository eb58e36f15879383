namespace TelreRex.Analytics.Core;

/// <summary>
/// Incremental mean. Update uses _count after the first value, so the constructor counts as sample
/// 1.
/// </summary>
public class IterativeAverage
{
    private int _count = 1;

    public float Value { get; private set; }

    public IterativeAverage(float firstValue)
    {
        Value = firstValue;
    }

    public void Update(float speed)
    {
        // Example: start at 4, Update(8) divides by 2 and gives 6, the mean,
        // because _count starts at 1 and is incremented first.
        Value = Value + (speed - Value) / ++_count;
    }
}

public class DefaultAverage
{
    private float _sum = 0;
    /// <summary>
    /// Example: start at 4, Update(8) gives 12 / 2 = 6.
    /// </summary>
    public float Value => _sum / _count;

    private int _count = 1;

    public DefaultAverage(float firstValue)
    {
        _sum = firstValue;
    }

    public void Update(float value)
    {
        _sum += value;
        _count++;
    }
}
