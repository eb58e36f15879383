/*
 * A pluggable unit whose single method registers its services.
 */
namespace TelreRex.Configurator.SDK.AppHosting;

public interface IAppModule
{
    void RegisterServices();
}
