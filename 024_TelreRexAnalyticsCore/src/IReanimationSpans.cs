/*
 * Declares a source that returns a sequence of time spans.
 */
using System;
using System.Collections.Generic;

namespace TelreRex.Analytics.Core;

public interface IReanimationSpans
{
    IEnumerable<TimeSpan> GetSpan();
}
