namespace TelreRex.Analytics.Core.Types;

/// <summary>
/// The server process's memory (bytes) and processor use (percent).
/// </summary>
public sealed class ProcessStatus
{
    public ulong MemoryUsage { get; set; }
    public double ProcessorUsage { get; set; }
}
