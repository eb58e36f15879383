/*
 * Registers the client's services with the Catel service locator when the container loads. Most
 * are singletons; GlobalArchiveModel is transient, so each resolve gives a new model.
 * BackgroundTaskService is registered as its own type, and its two interfaces are bound by
 * factories that resolve that concrete type. Sound support uses two separate SoundManager classes
 * from different namespaces.
 */
using LazyCache;
using TelreRex.Client.Models;
using TelreRex.Client.Models.Analytics;
using TelreRex.Client.Models.Audio;
using TelreRex.Client.Models.BackgroundTaskService;
using TelreRex.Client.Models.GlobalArchive;
using TelreRex.Client.Models.Sound;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Services.BackgroundTaskService;
using TelreRex.Export;
using Catel.IoC;

namespace TelreRex.Client
{
	public class Loader :IServiceContainer
	{
		public void RegisterServices(IServiceLocator serviceLocator)
		{
			// IAppCache is served by one LazyCache CachingService for the whole application.
			serviceLocator.RegisterType<IAppCache, CachingService>(RegistrationType.Singleton, true);

			serviceLocator.RegisterType<ExportReportService>();
			serviceLocator.RegisterType<BackgroundTaskService>();

			// Both interfaces get whatever ResolveType<BackgroundTaskService>() returns, so they
			// share one object whenever that registration yields a single instance.
			serviceLocator.RegisterType<IBackgroundTaskService>((_, _) => serviceLocator.ResolveType<BackgroundTaskService>(), RegistrationType.Singleton, true);
			serviceLocator.RegisterType<IBackgroundTaskProvider>((_, _) => serviceLocator.ResolveType<BackgroundTaskService>(), RegistrationType.Singleton, true);

			serviceLocator.RegisterType<IExportTaskProvider, ExportTaskProvider>(RegistrationType.Singleton, true);
			
			serviceLocator.RegisterType<IAnalyticsEventsFactory, AnalyticsEventsFactory>(RegistrationType.Singleton, true);
			serviceLocator.RegisterType<GlobalArchiveModel, GlobalArchiveModel>(RegistrationType.Transient, true);
			// The Models.Audio SoundManager is reached through ISoundManager, while the
			// Models.Sound one below is resolved only by its class type.
			serviceLocator.RegisterType<ISoundManager, Models.Audio.SoundManager>(RegistrationType.Singleton, true);
			//Работа со звуками
			serviceLocator.RegisterType<Models.Sound.SoundManager, Models.Sound.SoundManager>(RegistrationType.Singleton, true);
			serviceLocator.RegisterType<ISoundDescriptionManager, SoundDescriptionManager>(RegistrationType.Singleton, true);
			serviceLocator.RegisterType<SoundPlayer, SoundPlayer>(RegistrationType.Singleton, true);
			serviceLocator.RegisterType<SoundNotificationService, SoundNotificationService>(RegistrationType.Singleton, true);
		}
	}
}
