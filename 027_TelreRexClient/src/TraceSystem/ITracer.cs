/*
 * A disposable tracer that can be enabled or disabled and returns its current rows.
 */
namespace TelreRex.Client.TraceSystem;

internal interface ITracer : IDisposable
{
    bool IsEnabled { get; set; }

    IReadOnlyList<ITraceInfoRow> GetRows();
}
