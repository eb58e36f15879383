/*
 * One row of trace output, given as an ordered list of column strings.
 */
namespace TelreRex.Client.TraceSystem;

internal interface ITraceInfoRow
{
    IReadOnlyList<string> Columns { get; }
}
