using System.Windows.Input;
using Config.GUI.Helpers.Wpf;
using ConfigGUI.Model;
using ConfigGUI.Model.Data;
using ConfigGUI.Utils;
using ConfigGUI.View;
using ConfigGUI.ViewModel.Base;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;

namespace ConfigGUI.ViewModel;

/// <summary>
/// The active server's page: its name and address, and the way to each of its settings pages,
/// which come back here. Back leaves the server for the server list.
/// </summary>
public sealed partial class ConfigMainViewModel : HttpServiceViewModel<ConfigMain, DataModel>
{
    public ConfigMainViewModel(AnalyticServiceHttp httpService)
        : base(httpService)
    {
        AnalyzeSettingsCommand = new CommandHandler(() => Open<AnalyzeSettings, AnalyzeSettingsViewModel>());
        CommonServerSettingsCommand = new CommandHandler(() => Open<CommonServerSettings, CommonServerSettingsViewModel>());
        AccessSettingsCommand = new CommandHandler(() => Open<View.AccessSettings, AccessSettingsViewModel>());
        IntegrationsCommand = new CommandHandler(() => Open<Integrations, IntegrationViewModel>());
        ServerStatusCommand = new CommandHandler(() => Open<View.ServerStatus, ServerStatusViewModel>());
        LicenseCheckingReportCommand = new CommandHandler(
            () => Open<LicenseCheckingReportView, LicenseCheckingReportViewModel>(),
            () => IsSupported(ServerFeatures.IsLicenseCheckingReportSupported));
        ServerManageCommand = new CommandHandler(() => Open<ServerManage, ServerManageViewModel>());
        StorageSettingsCommand = new CommandHandler(() => Open<StorageSettingsView, StorageSettingsViewModel>());
        AddServiceMigrationsCommand();
        AboutCommand = new CommandHandler(() => Open<AboutView, AboutViewModel>());
    }

    private LicenseCheckingWatcher? _licenseCheckingWatcher;

    public ServerData Server => Model.Data.ActiveServer!.Data;

    public ICommand AnalyzeSettingsCommand { get; }
    public ICommand CommonServerSettingsCommand { get; }
    public ICommand AccessSettingsCommand { get; }
    public ICommand IntegrationsCommand { get; }
    public ICommand ServerStatusCommand { get; }
    public ICommand LicenseCheckingReportCommand { get; }
    public ICommand ServerManageCommand { get; }
    public ICommand StorageSettingsCommand { get; }
    public ICommand? ServiceMigrationsCommand { get; private set; }
    public ICommand AboutCommand { get; }

    /// <summary>
    /// While this page is open, the server's licence check is read every ten seconds for the
    /// licence report.
    /// </summary>
    protected override void OnModelInitalized()
    {
        base.OnModelInitalized();

        if (IsSupported(ServerFeatures.IsLicenseCheckingReportSupported))
            _licenseCheckingWatcher = new LicenseCheckingWatcher(
                GetServerUri(Server), GetServerLicenseCheckingInfoAsync, GetServerLicenseAsync, OnLicenseChecked);
    }

    private void OnLicenseChecked(IReadOnlyList<string> errors, LicenseInfo? licenseInfo)
        => System.Windows.Application.Current?.Dispatcher.BeginInvoke(() =>
        {
            Server.LicenseCheckingErrors = errors;
            if (licenseInfo != null)
                Model.Data.ActiveServer!.UpdateLicenseInfo(licenseInfo);
        });

    public override void Dispose()
    {
        _licenseCheckingWatcher?.Dispose();
        _licenseCheckingWatcher = null;
        base.Dispose();
    }

    /// <summary>
    /// The migrations page (ConfigMainViewModel.ServiceMigrations.cs) builds with its view model,
    /// which also opens the face database for the persons that a migration could not move.
    /// </summary>
    partial void AddServiceMigrationsCommand();

    private bool IsSupported(Func<Version, bool> feature) => VersionHelper.IsSupport(Server, feature);

    private void Open<TView, TViewModel>()
        where TView : System.Windows.FrameworkElement, new()
        where TViewModel : ViewModelFullBase<TView, DataModel>
    {
        Dispose();
        NavigationManager.NavigateTo<TView, TViewModel, DataModel>(Model, ViewContainer, _httpService);
    }

    protected override void Back()
    {
        base.Back();
        NavigationManager.NavigateTo<ManageServers, ManageServersViewModel, DataModel>(Model, ViewContainer);
    }
}
