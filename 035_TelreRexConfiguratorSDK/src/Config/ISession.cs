/*
 * Persisted session state: enterprise connection details, UI flags, a password, two observable
 * server lists, main window placement and PTZ preference records. The server lists are get-only,
 * so callers change the collections in place rather than replacing them.
 */
using TelreRex.Configurator.SDK.Services;
using System.Collections.ObjectModel;
using System.Windows;

namespace TelreRex.Configurator.SDK.Config;

public interface ISession
{
    bool EnterpriseConnectOnInit { get; set; }
    string EnterpriseHost { get; set; }
    int EnterprisePort { get; set; }
    string EnterpriseLogin { get; set; }
    string EnterprisePassword { get; set; }

    bool IsQualityControl { get; set ;}
    bool ShowTrace { get; set; }
    string Password { get; set; }

    ObservableCollection<ServerData> VideoServers { get; }
    ObservableCollection<ServerData> AnalyseServers { get; }

    int Top { get; set; }
    int Left { get; set; }
    int Width { get; set; }
    int Height { get; set; }
    WindowState WindowState { get; set; }
    PtzUserPreferencesRecord[] IpPtzPreferences { get; set; }
    PtzUserPreferencesRecord[] OnvifPreferences { get; set; }

    /// <summary>
    /// Takes the previous host and port along with the new ones; ports are uint here, while
    /// EnterprisePort is int.
    /// </summary>
    void ChangeConnectionPoint(string oldHost, uint oldPort, string newHost, uint newPort);
}
