/*
 * Declares reading the server integration config, an update attempt that reports success as a
 * bool, and a lookup of one engine's config by name.
 */
namespace TelreRex.Analytics.Core.Configuration;

public interface IIntegrationConfigurationProvider
{
    ServerIntegrationConfig CurrentConfiguration { get; }

    ServerIntegrationConfig GetCurrentConfigClone();

    bool TryUpdate(ServerIntegrationConfig newConfiguration);
    
    IntegrationsEngineConfig GetConfigEngine(string engineName);
}
