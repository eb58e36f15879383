/*
 * Carries the host name and device tree serial number, both marked with the Diagnostic attribute.
 */
using TelreRex.Analytics.Core.Diagnostic;

namespace TelreRex.Analytics.Core.Types;

public class EnvironmentInfo
{
    [Diagnostic]
    public string HostName { get; set; }

    [Diagnostic]
    public string DeviceTreeSerialNumber { get; set; }
}
