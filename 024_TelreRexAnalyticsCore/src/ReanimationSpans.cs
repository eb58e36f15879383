namespace TelreRex.Analytics.Core;

/// <summary>
/// Прогрессивное восстановление
/// </summary>
public class ReanimationSpans : IReanimationSpans {
    /// <inheritdoc />
    public IEnumerable<TimeSpan> GetSpan() {
        // Delays run 0, 1, then 2 minutes forever, so the sequence never ends and must not be
        // enumerated fully.
        yield return TimeSpan.FromMinutes(0);
        yield return TimeSpan.FromMinutes(1);
        while (true)
            yield return TimeSpan.FromMinutes(2);
    }
}

/// <summary>
/// Постоянное восстановление одно и тоже время
/// </summary>
public class InfinityReanimationSpans : IReanimationSpans {
    /// <inheritdoc />
    public IEnumerable<TimeSpan> GetSpan() {
        // A single value; through StepEnumerator every later call repeats it.
        yield return TimeSpan.MaxValue;
    }
}
