/*
 * ONVIF connection point: address, ports and credentials, each with an AreXTheSame flag.
 * GetCurrentFor yields the info for one channel, and the password refresh is async and
 * cancellable.
 */
namespace TelreRex.Configurator.SDK.Models;

public interface IOnvifConnectionPointSettings : ISettings
{
    string IP { get; set; }
    int? Port { get; set; }
    int? PortOnvif { get; set; }
    string Login { get; set; }
    string Password { get; set; }

    bool AreIPsTheSame { get; }
    bool ArePortsTheSame { get; }
    bool ArePortsOnvifTheSame { get; }
    bool AreLoginsTheSame { get; }
    bool ArePasswordsTheSame { get; }

    OnvifConnectionPointInfo GetCurrentFor(TelreRexChannel videoChannel);
    Task RefreshChannelPasswordAsync(CancellationToken cancellationToken);
}
