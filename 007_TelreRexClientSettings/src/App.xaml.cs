using System.IO;
using System.Windows;
using Catel.IoC;
using Catel.MVVM;
using Catel.Services;
using LazyCache;
using MahApps.Metro.Controls;
using Microsoft.Extensions.Logging;
using TelreRex.Client;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using TelreRex.Client.Localization;
using TelreRex.ClientSettings.Services;
using TelreRex.ClientSettings.ViewModels;
using TelreRex.ClientSettings.Views;

namespace TelreRex.ClientSettings;

public partial class App : Application
{
    private SystemSettingsStorage? _systemSettings;

    /// <summary>
    /// Saves the system settings that were changed (the security users and profiles).
    /// </summary>
    protected override void OnExit(ExitEventArgs e)
    {
        _systemSettings?.Dispose();
        base.OnExit(e);
    }

    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);

        var serviceLocator = ServiceLocator.Default;

        var languageService = (ILanguageService)serviceLocator.ResolveType(typeof(ILanguageService));
        languageService.RegisterLanguageSource(new LanguageResourceSource("TelreRex.ClientSettings", "TelreRex.ClientSettings.Properties", "Resources"));
        Global.Language.Initialize(languageService);

        // The password lies beside the client's system settings.
        var appInformation = new AppInformation();
        serviceLocator.RegisterInstance(typeof(AppInformation), appInformation);
        serviceLocator.RegisterInstance(typeof(IAuthorizationService), new AuthorizationService(Path.Combine(appInformation.SystemSettingsDirectory, "SettingsPassword")));
        var appEventsLog = new AppEventsLog(new LoggerFactory());
        serviceLocator.RegisterInstance(typeof(IAppEventsLog), appEventsLog);
        // The security settings hold no widgets, so the storage needs no type resolver.
        _systemSettings = new SystemSettingsStorage(appInformation, new SettingsStorageReporter(appEventsLog), null);
        serviceLocator.RegisterInstance(typeof(ISystemSettingsStorage), _systemSettings);
        serviceLocator.RegisterType<ISecuritySettingsProvider, SecuritySettingsProvider>();
        serviceLocator.RegisterType<IMiscSettingsProvider, MiscSettingsProvider>();
        serviceLocator.RegisterInstance(typeof(IAppCache), new CachingService());

        var viewModelFactory = (IViewModelFactory)serviceLocator.ResolveType(typeof(IViewModelFactory));
        var viewModel = viewModelFactory.CreateViewModel<MainWindowViewModel>();
        new MetroWindow
        {
            Title = viewModel.ApplicationName,
            Width = 900,
            Height = 600,
            Content = new MainControl { DataContext = viewModel }
        }.Show();
    }
}
