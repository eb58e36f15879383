/*
 * Tracing with a settable period, switched on and off by explicit start and stop calls.
 */
namespace TelreRex.Client.TraceSystem;

public interface ITraceLog
{
    TimeSpan TracePeriod { get; set; }
    void StartTracing();
    void StopTracing();
}
