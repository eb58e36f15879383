using System.Diagnostics;
using TelreRex.Analytics.Core.Diagnostic;

namespace TelreRex.Analytics.Core.Services;

/// <summary>
/// The server process's memory use and processor use, for the diagnostics: processor use is the
/// share of all processors' time that the process used since the previous reading, in percent.
/// </summary>
public sealed class ProcessMetricsService
{
    private readonly Process _process = Process.GetCurrentProcess();
    private TimeSpan _lastProcessorTime;
    private DateTime _lastReading = DateTime.UtcNow;

    [Diagnostic]
    public ulong MemoryUsage
    {
        get
        {
            _process.Refresh();
            return (ulong)_process.WorkingSet64;
        }
    }

    [Diagnostic]
    public double ProcessorUsage
    {
        get
        {
            _process.Refresh();
            var now = DateTime.UtcNow;
            var processorTime = _process.TotalProcessorTime;
            var elapsed = (now - _lastReading).TotalMilliseconds * Environment.ProcessorCount;
            var usage = elapsed > 0 ? (processorTime - _lastProcessorTime).TotalMilliseconds / elapsed * 100 : 0;
            _lastProcessorTime = processorTime;
            _lastReading = now;
            return usage;
        }
    }
}
