/*
 * Immutable snapshot of one network interface as read from a camera: its token, its IPv4 and DHCP
 * flags, the DHCP-assigned address, the manual addresses and the protocol settings.
 */
namespace TelreRex.Settings.Onvif;

public class OnvifNetworkConfigOnCamera
{
    public string Token { get; }
    public bool IsIPv4Enabled { get; }
    public bool IsDHCPEnabled { get; }

    public PrefixedIPAddress FromDHCPAddress { get; }
    public PrefixedIPAddress[] ManualAddresses { get; }
    public OnvifNetworkProtocolSettingsOnCamera[] Protocols { get; }


    /// <summary>
    /// Internal, so only code in this assembly creates it; the arrays are stored as given.
    /// </summary>
    internal OnvifNetworkConfigOnCamera(string token, bool isIPv4Enabled, bool isDhcpEnabled, PrefixedIPAddress fromDhcpAddress, PrefixedIPAddress[] manualAddresses,
        OnvifNetworkProtocolSettingsOnCamera[] protocols) {
        Token = token;
        IsIPv4Enabled = isIPv4Enabled;
        IsDHCPEnabled = isDhcpEnabled;
        FromDHCPAddress = fromDhcpAddress;
        ManualAddresses = manualAddresses;
        Protocols = protocols;
        }
    }
