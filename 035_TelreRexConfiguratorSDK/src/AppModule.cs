/*
 * Registers the SDK's services in the Catel service locator: path providers, the session model and
 * authorization service, then the server-related services, and finally the PTZ preferences
 * manager. Most registrations pass registerIfAlreadyRegistered: true. The non-generic
 * servers-provider collection is built by a factory that resolves the video server provider only
 * when the collection itself is requested.
 */
using Catel.IoC;
using TelreRex.Configurator.Services;
using TelreRex.Configurator.SDK.AppHosting;
using TelreRex.Configurator.SDK.Config;
using TelreRex.Configurator.SDK.Models;
using TelreRex.Configurator.SDK.Models.Servers;
using TelreRex.Configurator.SDK.Services;

namespace TelreRex.Configurator.SDK;
    
public class AppModule: IAppModule
{
    public void RegisterServices()
    {
        var serviceLocator = this.GetServiceLocator();

        serviceLocator.RegisterType<ISysPathProvider, SysPathsProvider>(registerIfAlreadyRegistered: true);
        serviceLocator.RegisterType<IFilesPathsProvider, DefaultFilePathProvider>(registerIfAlreadyRegistered: true);
        serviceLocator.RegisterType<IDataModel<ISession>, SessionModel>(registerIfAlreadyRegistered: true);
        serviceLocator.RegisterType<ISessionAuthorizationService, SessionAuthorizationService>(registerIfAlreadyRegistered: true);
        
        serviceLocator
            .RegisterType<IEnumerable<IServersProvider>>((_, _) => ResolveAllServersProviders(serviceLocator), registerIfAlreadyRegistered: true);
        RegisterServersServices(serviceLocator);
        
        serviceLocator.RegisterType<PtzUserPreferencesManager>();
    }

    private void RegisterServersServices(IServiceLocator serviceLocator)
    {
        serviceLocator.RegisterType<ICameraModelDescriptionsService, CameraModelDescriptionsService>(registerIfAlreadyRegistered: true);
        
        serviceLocator.RegisterType<IServersFactory<IVideoServer>, VideoServersFactory>(registerIfAlreadyRegistered: true);
        serviceLocator.RegisterType<IServersProvider<IVideoServer>, VideoServersProvider>(registerIfAlreadyRegistered: true);

        // Registered by its concrete type, so consumers resolve the class itself rather than an
        // interface.
        serviceLocator.RegisterType<VideoServersDiscovery>();

        serviceLocator
            .RegisterType<IVideoServerConnectionPointChangingObserver, VideoServerConnectionPointChangingObserver>(registerIfAlreadyRegistered: true);

        serviceLocator.RegisterType<IEnterpriseControlService, EnterpriseControlService>(registerIfAlreadyRegistered: true);
    }

    private IEnumerable<IServersProvider> ResolveAllServersProviders(IServiceLocator serviceLocator)
    {
        // The collection holds exactly one entry, the video server provider, as registered at
        // resolution time.
        return new[] {serviceLocator.ResolveType<IServersProvider<IVideoServer>>()};
    }
}
