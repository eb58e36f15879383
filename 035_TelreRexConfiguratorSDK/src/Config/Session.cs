using System.Collections.ObjectModel;
using System.Windows;
using TelreRex.Configurator.SDK.Services;

namespace TelreRex.Configurator.SDK.Config;

/// <summary>
/// The session kept in the session file.
/// </summary>
public class Session : ISession
{
    /// <summary>
    /// A new session with the default password and no servers, made anew on each read.
    /// </summary>
    public static Session Default => new();

    public bool EnterpriseConnectOnInit { get; set; }
    public string EnterpriseHost { get; set; }
    public int EnterprisePort { get; set; }
    public string EnterpriseLogin { get; set; }
    public string EnterprisePassword { get; set; }

    public bool IsQualityControl { get; set; }
    public bool ShowTrace { get; set; }
    public string Password { get; set; } = DefaultConstants.DefaultPassword;

    public ObservableCollection<ServerData> VideoServers { get; } = new();
    public ObservableCollection<ServerData> AnalyseServers { get; } = new();

    public int Top { get; set; }
    public int Left { get; set; }
    public int Width { get; set; }
    public int Height { get; set; }
    public WindowState WindowState { get; set; }
    public PtzUserPreferencesRecord[] IpPtzPreferences { get; set; }
    public PtzUserPreferencesRecord[] OnvifPreferences { get; set; }

    public void ChangeConnectionPoint(string oldHost, uint oldPort, string newHost, uint newPort)
    {
        foreach (var server in VideoServers.Concat(AnalyseServers).Where(s => s.Host == oldHost && s.Port == oldPort))
        {
            server.Host = newHost;
            server.Port = newPort;
        }
    }
}
