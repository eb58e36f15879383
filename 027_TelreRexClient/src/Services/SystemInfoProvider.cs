using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using TelreRex.Client.ViewModels.Settings;

namespace TelreRex.Client.Services;

/// <summary>
/// The computer's information for the system information window, as the runtime reports it:
/// processor, system, memory and the network adapters that are up (no graphics adapters: the
/// runtime does not list them).
/// </summary>
public sealed class SystemInfoProvider : ISystemInfoProvider
{
    public Task<SystemInfo> GetAsync() => Task.Run(() => new SystemInfo
    {
        GPUInfo = [],
        CPUInfo = new CPUInfo
        {
            Name = RuntimeInformation.ProcessArchitecture.ToString(),
            NumberOfCores = Environment.ProcessorCount,
            NumberOfProcessors = Environment.ProcessorCount,
        },
        WindowsInfo = new WindowsInfo
        {
            Caption = RuntimeInformation.OSDescription,
            Version = Environment.OSVersion.Version.ToString(),
            VersionCore = Environment.OSVersion.VersionString,
            Architecture = RuntimeInformation.OSArchitecture.ToString(),
        },
        MemoryInfo = new MemoryInfo
        {
            Capacity = $"{GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)} MB",
            EngagedCapacity = $"{Environment.WorkingSet / (1024 * 1024)} MB",
        },
        EthernetInfo = NetworkInterface.GetAllNetworkInterfaces()
            .Where(n => n.OperationalStatus == OperationalStatus.Up)
            .Select(n =>
            {
                var properties = n.GetIPProperties();
                var address = properties.UnicastAddresses.FirstOrDefault(a => a.Address.AddressFamily == AddressFamily.InterNetwork);
                return new EthernetInfo
                {
                    Name = n.Name,
                    IP = address?.Address.ToString(),
                    Mask = address?.IPv4Mask.ToString(),
                    Gateway = properties.GatewayAddresses.FirstOrDefault()?.Address.ToString(),
                    Speed = $"{n.Speed / 1_000_000} Mbit/s",
                    Type = n.NetworkInterfaceType.ToString(),
                };
            })
            .ToArray(),
    });
}
