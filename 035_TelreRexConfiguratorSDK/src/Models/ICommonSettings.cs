/*
 * General settings for a video server: name, version, serial number, clock, IP channel limits,
 * time sync, SNMP, auth server, ports, web interface and NAT. Capability flags such as
 * IsSNMPExist, IsAuthServerSupported and IsRtspPortSupported sit beside the values they relate to.
 */
using TelreRex.Configurator.SDK.Models.Servers;

namespace TelreRex.Configurator.SDK.Models;

public interface ICommonSettings : ISettings
{
    bool RebootRequired { get; }
    string Name { get; set; }
    Version Version { get; }
    string SerialNumber { get; }
    /// <summary>
    /// DateTime is read-only; the clock changes only through SetDateTime.
    /// </summary>
    DateTime DateTime { get; }
    void SetDateTime(DateTime value);
    /// <summary>
    /// The maximum is read-only, while IPChannelsCount is settable.
    /// </summary>
    int IPChannelsCountMax { get; }
    int IPChannelsCount { get; set; }

    string NtpServerAddress { get; set; }
    TimeSpan TimezoneOffset { get; set; }

    bool IsSNMPExist { get; }
    bool IsSNMPEnabled { get; set; }
    string SNMPTrapAddress { get; set; }
    uint SNMPTrapPort { get; set; }

    bool IsAuthServerSupported { get; }
    bool IsAuthServerEnabled { get; set; }
    string AuthServerAddress { get; set; }
    uint AuthServerPort { get; set; }

    int? RtspPort { get; set; }
    /// <summary>
    /// Unlike the other capability flags here, this one has a setter.
    /// </summary>
    bool IsDisableWebInterfaceSupported { get; set; }
    bool DisableWebInterface { get; set; }

    string RedirectToSafeRegionEndpoint { get; set; }

    bool IsIntegrationDigestSettingsSupported { get; }

    bool IsNATSupported { get; }
    NatSettingsModel NatSettingsModel { get; }

    /// <summary>
    /// Both nullable ports are paired with non-nullable defaults.
    /// </summary>
    int? HttpDigestPort { get; set; }
    int HttpDigestPortDefault { get; }
    bool IsRtspPortSupported { get; }
    int RtspPortDefault { get; }
}
