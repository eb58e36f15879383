namespace TelreRex.UICommon;

/// <summary>
/// A span of days from <see cref="Start"/> to <see cref="End"/>, both included, as a report's
/// period picker sets it.
/// </summary>
public sealed record DateRange(DateTime Start, DateTime End);
