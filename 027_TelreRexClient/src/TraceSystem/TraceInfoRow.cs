/*
 * Row of column texts, copied into its own list from the given sequence at construction.
 */
using System.Collections.Generic;

namespace TelreRex.Client.TraceSystem;

internal class TraceInfoRow : ITraceInfoRow
{
    public IReadOnlyList<string> Columns { get; }

    public TraceInfoRow(IEnumerable<string> columns)
    {
        Columns = new List<string>(columns);
    }
}
