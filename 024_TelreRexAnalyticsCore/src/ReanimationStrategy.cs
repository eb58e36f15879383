/*
 * Turns a span sequence into successive delays, where each NextAfter call advances one step and
 * the last span repeats once the sequence ends.
 */
using TelreRex.Enterprise.Domain.Shared;

namespace TelreRex.Analytics.Core;
public class ReanimationStrategy : IReanimationStrategy {
    private readonly IStepEnumerator<TimeSpan> _enumerator;

    public ReanimationStrategy(IReanimationSpans reanimationSpans) => _enumerator = new StepEnumerator<TimeSpan>(reanimationSpans.GetSpan().GetEnumerator());

    public TimeSpan NextAfter() => _enumerator.GetValue();
}
