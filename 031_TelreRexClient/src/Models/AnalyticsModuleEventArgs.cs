/*
 * Event data pairing an analytics module with a cell identifier; the constructor throws
 * ArgumentNullException if either is null.
 */
using System;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

public class AnalyticsModuleEventArgs : EventArgs
{
    public AnalyticsModule Module { get; }
    public string CellID { get; }

    public AnalyticsModuleEventArgs(AnalyticsModule module, string cellID)
    {
        Module = module ?? throw new ArgumentNullException(nameof(module));
        CellID = cellID ?? throw new ArgumentNullException(nameof(cellID));
    }
}
