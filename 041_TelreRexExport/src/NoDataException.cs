using System;

namespace TelreRex.Export;

/// <summary>
/// The source gave nothing to export in the interval; the task reports it as no data, not as a
/// failure.
/// </summary>
public class NoDataException : Exception
{
    public NoDataException(string message) : base(message)
    {
    }
}
