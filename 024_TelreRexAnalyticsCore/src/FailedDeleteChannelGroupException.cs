/*
 * Exception that lists, as strings, the auto, class-counting and QR conditions. Each list starts
 * empty, not null.
 */
using System;
using System.Collections.Generic;

namespace TelreRex.Analytics.Core;

public class FailedDeleteChannelGroupException : Exception
{
    public IReadOnlyList<string> AutoConditions { get; set; } = new List<string>();

    public IReadOnlyList<string> ClassCountingConditions { get; set; } = new List<string>();

    public IReadOnlyList<string> QrConditions { get; set; } = new List<string>();
}
