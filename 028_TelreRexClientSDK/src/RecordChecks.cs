/*
 * Pairs a time range with a vertical offset; both properties are read-only.
 */
using System;

namespace TelreRex.Client.SDK;

using TelreRex.Enterprise.Domain.Shared;
using TelreRex.UICommon.Collections;

public sealed class RecordChecks
{
    public TimeRange Range { get; }
    public int VerticalOffset { get; }
}
