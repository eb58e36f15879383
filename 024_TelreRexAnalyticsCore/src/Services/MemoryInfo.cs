namespace TelreRex.Analytics.Core.Services;

public class MemoryInfo
{
    public string Capacity { get; set; }
    public string EngagedCapacity { get; set; }
}
