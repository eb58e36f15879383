/*
 * Declares a strategy that yields the next delay as a TimeSpan.
 */
using System;

namespace TelreRex.Analytics.Core;

public interface IReanimationStrategy
{
    TimeSpan NextAfter();
}
