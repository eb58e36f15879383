using TelreRex.Analytics.Core.Services;

namespace TelreRex.Analytics.Core.Types;

/// <summary>
/// The machine the server runs on.
/// </summary>
public sealed class SystemInfoStatus
{
    public GpuInfo[] GpuInfo { get; set; }
    public CpuInfo CpuInfo { get; set; }
    public WindowsInfo WindowsInfo { get; set; }
    public EthernetInfo[] EthernetInfo { get; set; }
    public MemoryInfo MemoryInfo { get; set; }
}
