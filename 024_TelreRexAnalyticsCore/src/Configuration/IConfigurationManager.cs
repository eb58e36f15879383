/*
 * Adds loading, updating and cloning of the server configuration to the provider; the try methods
 * report success as a bool.
 */
namespace TelreRex.Analytics.Core.Configuration;

public interface IConfigurationManager : IConfigurationProvider
{
    bool TryLoad();
    bool TryUpdate(ServerConfig newConfiguration);
    void UpdateServerInformation(ServerInformation info);
    ServerConfig GetCurrentConfigClone();
}
