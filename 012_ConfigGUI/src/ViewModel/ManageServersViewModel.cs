using System.Collections.ObjectModel;
using System.Windows.Input;
using Config.GUI.Helpers.Wpf;
using ConfigGUI.Helpers.Wpf;
using ConfigGUI.Model;
using ConfigGUI.Model.Data;
using ConfigGUI.Resources.Dialog;
using ConfigGUI.Utils;
using ConfigGUI.View;
using ConfigGUI.ViewModel.Base;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;
using MigrationStatus = ConfigGUI.Model.MigrationStatus;

namespace ConfigGUI.ViewModel;

/// <summary>
/// The list of analytics servers of the settings file: add one by hand or from the LAN search,
/// edit or remove one, and connect to one. Connecting logs in, reads the server's information,
/// licence, users and integrations into the server's data, makes it the active server and opens
/// its settings (or the service mode while a migration runs).
/// </summary>
public sealed class ManageServersViewModel : NavigationViewModel<ManageServers, DataModel>
{
    private static readonly TimeSpan RequestTimeout = TimeSpan.FromSeconds(10);

    private AnalyticsServer? _selectedServer;
    private bool _isConnect;
    private string? _connectError;

    public ManageServersViewModel()
    {
        AddServerCommand = new CommandHandler(AddServer);
        SearchServersCommand = new CommandHandler(SearchServers);
        EditServerCommand = new CommandWithOneParameterHandler<AnalyticsServer>(EditServer, server => server != null);
        RemoveServerCommand = new CommandWithOneParameterHandler<AnalyticsServer>(RemoveServer, server => server != null);
        ConnectCommand = new CommandWithOneParameterHandler<AnalyticsServer>(Connect, server => server != null && !IsConnect);
    }

    public ObservableCollection<AnalyticsServer> Servers => Model.Data.Servers;

    public AnalyticsServer? SelectedServer
    {
        get => _selectedServer;
        set => RaisePropertyChanged(ref _selectedServer, value);
    }

    public bool IsConnect
    {
        get => _isConnect;
        private set => RaisePropertyChanged(ref _isConnect, value);
    }

    public string? ConnectError
    {
        get => _connectError;
        private set => RaisePropertyChanged(ref _connectError, value);
    }

    public ICommand AddServerCommand { get; }
    public ICommand SearchServersCommand { get; }
    public ICommand EditServerCommand { get; }
    public ICommand RemoveServerCommand { get; }
    public ICommand ConnectCommand { get; }

    protected override void OnModelInitalized()
    {
        base.OnModelInitalized();
        SelectedServer = Model.Data.ActiveServer ?? Servers.FirstOrDefault();
    }

    private void AddServer()
    {
        var viewModel = NavigationManager.NavigateTo<AddServerByHand, AddServerByHandViewModel, DataModel>(Model, ViewContainer);
        viewModel.Parameter = (false, (AnalyticsServer)null!);
    }

    private void EditServer(AnalyticsServer server)
    {
        var viewModel = NavigationManager.NavigateTo<AddServerByHand, AddServerByHandViewModel, DataModel>(Model, ViewContainer);
        viewModel.Parameter = (true, server);
    }

    private void SearchServers()
        => NavigationManager.NavigateTo<AutoSearchServers, AutoSearchServersViewModel, DataModel>(Model, ViewContainer);

    private async void RemoveServer(AnalyticsServer server)
    {
        var dialog = new YesNoSimpleModalDialog
        {
            Title = "ПОДТВЕРЖДЕНИЕ УДАЛЕНИЯ",
            MainText = $"Удалить сервер {server.Data.Name} ({server.Data.Host}:{server.Data.Port}) из списка?"
        };

        if (!await MaterialDesignDialogHelper.ShowDialog<bool>(dialog))
            return;

        Servers.Remove(server);
        if (!Model.Save())
            ConnectError = "Не удалось сохранить список серверов";
    }

    private async void Connect(AnalyticsServer server)
    {
        if (IsConnect)
            return;

        IsConnect = true;
        ConnectError = null;
        try
        {
            var (httpService, migrationInProgress) = await ConnectAsync(server);

            Model.Data.ActiveServer = server;
            Model.Save();

            if (migrationInProgress)
                NavigationManager.NavigateTo<ServiceModeView, ServiceModeViewModel, DataModel>(Model, ViewContainer, httpService);
            else
                NavigationManager.NavigateTo<ConfigMain, ConfigMainViewModel, DataModel>(Model, ViewContainer, httpService);
        }
        catch (Exception exception)
        {
            ConnectError = exception is NotAuthException
                ? "Неверный логин или пароль"
                : $"Не удалось подключиться к серверу {server.Data.Host}:{server.Data.Port}";
        }
        finally
        {
            IsConnect = false;
        }
    }

    /// <summary>
    /// Logs in the way the server's API version allows (a JWT by POST or GET, else Basic on every
    /// request) and reads what the settings pages show.
    /// </summary>
    private static async Task<(AnalyticServiceHttp HttpService, bool MigrationInProgress)> ConnectAsync(AnalyticsServer server)
    {
        using var cancellation = new CancellationTokenSource(RequestTimeout * 3);
        var token = cancellation.Token;
        var data = server.Data;
        var parameters = new RequestParameters
        {
            ServerAddress = HttpServiceViewModel<ConfigMain, DataModel>.GetServerUri(data),
            Timeout = RequestTimeout,
            User = new ServerUser(data.Login, data.Password)
        };

        var httpService = await AnalyticServiceHttp.CreateAsync(parameters, token);
        var serverInfo = await httpService.Server.GetServerInfoAsync(token);
        var apiVersion = VersionHelper.GetVersion(serverInfo.ApiVersion);

        if (ServerFeatures.IsJwtPostSupported(apiVersion))
            await httpService.JwtAuthPostAsync(parameters, token);
        else if (ServerFeatures.IsJwtGetSupported(apiVersion))
            await httpService.JwtAuthGetAsync(parameters, token);

        // With a token, later requests are signed with it instead of the password.
        if (httpService.GetBearer() != null)
            httpService.RequestParameters.User = AnonymousUser.User;

        server.UpdateServerData(serverInfo);
        // The channel list (names and indexes) that the status, export and import pages show.
        server.CreateChannelsData(await httpService.Channels.GetAnalyticsChannelsInfoAsync(token), serverInfo.IsArm);
        server.UpdateLicenseInfo(await httpService.Server.GetServerLicenseInfoAsync(token));
        server.UpdateGroups(await httpService.Access.GetAccessSettingsAsync(token));
        server.UpdateStorageConfiguration(await httpService.Storage.GetStorageSettingsAsync(token));

        if (ServerFeatures.IsIntegrationSettingsSupported(apiVersion))
            server.UpdateParsecConfiguration(await httpService.Integrations.GetParsecSettingsAsync(token));
        if (ServerFeatures.IsKafkaSettingsSupported(apiVersion))
            server.UpdateKafkaConfiguration(await httpService.Integrations.GetKafkaConfigurationAsync(token));
        if (ServerFeatures.IsServerLicenseSupported(apiVersion))
            server.UpdateLicenseServer(await httpService.Integrations.GetLicenseServerConfigurationAsync(token));

        var migrationInProgress = false;
        if (ServerFeatures.IsServiceMigrationSupported(apiVersion))
        {
            var migrations = (await httpService.ServiceMigrations.GetMigrationsAsync(httpService.RequestParameters, token))
                .Select(migration => migration.Convert()!)
                .ToList();
            server.UpdateServiceMigrations(migrations);
            migrationInProgress = migrations.Any(migration => migration.Status == MigrationStatus.InProgress);
        }

        return (httpService, migrationInProgress);
    }
}
