namespace TelreRex.Analytics.Core.Services;

public class CpuInfo
{
    public string Name { get; set; }
    public int NumberOfCores { get; set; }
    public int NumberOfProcessors { get; set; }

    /// <summary>
    /// The board's processor serial number, where the kernel gives it (ARM boards).
    /// </summary>
    public string SerialNumber { get; set; }
}
