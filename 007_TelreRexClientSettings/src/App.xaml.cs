using System.IO;
using System.Windows;
using Catel.IoC;
using Catel.MVVM;
using Catel.Services;
using LazyCache;
using MahApps.Metro.Controls;
using TelreRex.Client.Localization;
using TelreRex.ClientSettings.Services;
using TelreRex.ClientSettings.ViewModels;
using TelreRex.ClientSettings.Views;

namespace TelreRex.ClientSettings;

public partial class App : Application
{
    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);

        var serviceLocator = ServiceLocator.Default;

        var languageService = (ILanguageService)serviceLocator.ResolveType(typeof(ILanguageService));
        languageService.RegisterLanguageSource(new LanguageResourceSource("TelreRex.ClientSettings", "TelreRex.ClientSettings.Properties", "Resources"));
        Global.Language.Initialize(languageService);

        // The password lies beside the client's system settings (AppInformation.SystemSettingsDirectory).
        var systemSettingsDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "Torlarex", "Domination Client", "SystemSettings");
        serviceLocator.RegisterInstance(typeof(IAuthorizationService), new AuthorizationService(Path.Combine(systemSettingsDirectory, "SettingsPassword")));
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
