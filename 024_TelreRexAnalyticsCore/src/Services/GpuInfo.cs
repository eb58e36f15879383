namespace TelreRex.Analytics.Core.Services;

public class GpuInfo
{
    public string Name { get; set; }
    public string Capacity { get; set; }
    public string Status { get; set; }
    public string DriverVersion { get; set; }
    public string AdapterType { get; set; }
    public string CudaVersion { get; set; }
}
