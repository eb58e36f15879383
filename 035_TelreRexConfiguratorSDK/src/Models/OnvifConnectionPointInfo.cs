/*
 * Bundles the address, ONVIF port and login details needed to reach a device, built directly or
 * taken from a TelreRex channel; as a record, it compares by these values.
 */
namespace TelreRex.Configurator.SDK.Models;

public record OnvifConnectionPointInfo
{
    public string IP { get; }
    public int PortOnvif { get; }
    public string Login { get; }
    public string Password { get; }

    public OnvifConnectionPointInfo(string ip, int portOnvif, string login, string password)
    {
        IP = ip;
        PortOnvif = portOnvif;
        Login = login;
        Password = password;
    }

    /// <summary>
    /// Takes a snapshot of the channel's current values.
    /// </summary>
    public static OnvifConnectionPointInfo GetFrom(TelreRexChannel channel)
    {
        return new OnvifConnectionPointInfo(
            channel.IPAddress,
            channel.PortOnvif,
            channel.UserName,
            channel.Password
        );
    }
}
