using System;
using System.Diagnostics;

namespace TelreRex.Play;

/// <summary>
/// The wall clock read once at construction, then advanced by a stopwatch, so Now never jumps when
/// the system time is changed.
/// </summary>
public sealed class MonotonicTimeProvider : ICurrentTimeProvider
{
    private readonly DateTime _start = DateTime.Now;
    private readonly Stopwatch _elapsed = Stopwatch.StartNew();

    public DateTime Now => _start + _elapsed.Elapsed;
}
