namespace TelreRex.Analytics.Core.Services;

/// <summary>
/// Reads what the machine is: processor, video cards, memory and system.
/// </summary>
public interface IPlatformInfo
{
    IReadOnlyList<GpuInfo> GetGpuInfo();

    MemoryInfo GetMemoryInfo();

    WindowsInfo GetOSInfo();
}
