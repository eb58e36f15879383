/*
 * Raises ConnectionPointChanged and lets callers force a settings change for a server with ip1,
 * ip4 and a port.
 */
namespace TelreRex.Configurator.SDK.Models.Servers;

public interface IVideoServerConnectionPointChangingObserver
{
    event EventHandler<ConnectionPointChangedArgs> ConnectionPointChanged;
    void ForceSettingsChanging(IVideoServer server, string ip1, string ip4, uint port);
}
