using System.ComponentModel;
using Newtonsoft.Json;
using TelreRex.Configurator.SDK.Models;
using TelreRex.Configurator.SDK.Models.Servers;

namespace TelreRex.Configurator.SDK.Config;

/// <summary>
/// One server as the session file keeps it. Once bound to its server, it follows the server's
/// host, port and credentials, so saving the session writes what the server uses now.
/// </summary>
public class ServerData
{
    public string Host { get; set; }
    public uint Port { get; set; }
    public string Login { get; set; }
    public string Password { get; set; }

    [JsonConstructor]
    public ServerData()
    {
    }

    public ServerData(IServer server)
    {
        BindToTargetServer(server);
    }

    public void BindToTargetServer(IServer server)
    {
        CopyFrom(server);
        server.PropertyChanged += ServerOnPropertyChanged;
    }

    private void ServerOnPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            case nameof(IServer.Host):
            case nameof(IServer.Port):
            case nameof(IServer.Credentials):
                CopyFrom((IServer)sender!);
                break;
        }
    }

    private void CopyFrom(IServer server)
    {
        Host = server.Host;
        Port = server.Port;
        Login = server.Credentials?.Login;
        Password = server.Credentials?.Password;
    }
}
