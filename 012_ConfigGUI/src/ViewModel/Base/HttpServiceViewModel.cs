using ConfigGUI.Model.Data;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;

namespace ConfigGUI.ViewModel.Base;

/// <summary>
/// A page that talks to the active analytics server through the HTTP service that the server list
/// logged in with. Each request helper sends to the given address with the service's credentials;
/// a failed request sets ConnectError and gives the default value, so the callers check
/// ConnectError after the call.
/// </summary>
public abstract class HttpServiceViewModel<TView, TModel> : NavigationViewModel<TView, TModel>
    where TView : System.Windows.FrameworkElement
{
    protected readonly AnalyticServiceHttp _httpService;

    private bool _isConnect;
    private string? _connectError;
    private string? _successStatus;

    protected HttpServiceViewModel(AnalyticServiceHttp httpService)
    {
        _httpService = httpService;
    }

    /// <summary>
    /// True while a request to the server runs.
    /// </summary>
    public bool IsConnect
    {
        get => _isConnect;
        set => RaisePropertyChanged(ref _isConnect, value);
    }

    public string? ConnectError
    {
        get => _connectError;
        set => RaisePropertyChanged(ref _connectError, value);
    }

    public string? SuccessStatus
    {
        get => _successStatus;
        set => RaisePropertyChanged(ref _successStatus, value);
    }

    public static Uri GetServerUri(ServerData serverData)
        => new UriBuilder(Uri.UriSchemeHttp, serverData.Host, (int)serverData.Port).Uri;

    public static ServerUser GetServerUser(ServerData serverData) => new(serverData.Login, serverData.Password);

    public static bool IsArmArchitecture(ServerData serverData) => serverData.IsArm;

    protected RequestParameters Parameters(Uri serviceUri)
        => _httpService.RequestParameters.With(parameters => parameters.ServerAddress = serviceUri);

    /// <summary>
    /// The text shown for a failed request.
    /// </summary>
    protected static string DescribeError(Exception exception) => HttpHelper.RecognizeConnectError(exception);

    /// <summary>
    /// The server's refusal of the Kafka settings is left to the caller, which shows its text.
    /// </summary>
    private async Task<T?> RequestAsync<T>(Func<Task<T>> request)
    {
        try
        {
            return await request().ConfigureAwait(true);
        }
        catch (Exception exception) when (exception is not KafkaSettingsErrorException)
        {
            ConnectError = DescribeError(exception);
            return default;
        }
    }

    private async Task<bool> RequestAsync(Func<Task> request)
    {
        try
        {
            await request().ConfigureAwait(true);
            return true;
        }
        catch (Exception exception)
        {
            ConnectError = DescribeError(exception);
            return false;
        }
    }

    protected Task<ServerInfo?> GetServerInfoAsync(Uri serviceUri, CancellationToken cancellationToken, bool? needAppInfo = null)
        => RequestAsync(() => _httpService.Server.GetServerInfoAsync(Parameters(serviceUri), cancellationToken, needAppInfo));

    protected Task<bool> UpdateServerInfoAsync(Uri serviceUri, ServerInfo serverInfo)
        => RequestAsync(() => _httpService.Server.UpdateServerInfoAsync(serverInfo, Parameters(serviceUri), CancellationToken.None));

    protected Task<LicenseInfo?> GetServerLicenseAsync(Uri serviceUri, CancellationToken cancellationToken)
        => RequestAsync(() => _httpService.Server.GetServerLicenseInfoAsync(Parameters(serviceUri), cancellationToken));

    protected Task<LicenseCheckingInfo?> GetServerLicenseCheckingInfoAsync(Uri serviceUri, CancellationToken cancellationToken)
        => RequestAsync(() => _httpService.Server.GetServerLicenseCheckingInfoAsync(Parameters(serviceUri), cancellationToken));

    /// <summary>
    /// The reboot command goes to the server that the HTTP service was made for.
    /// </summary>
    protected Task<bool> RebootServerAsync(Uri serviceUri)
        => RequestAsync(() => _httpService.Commands.SendRebootServerAsync(CancellationToken.None));

    protected Task<ServerStatus?> GetServerStatusAsync(Uri serviceUri, Version apiVersion, CancellationToken cancellationToken = default)
        => RequestAsync(() => _httpService.Status.GetServerStatusAsync(Parameters(serviceUri), apiVersion, cancellationToken));

    /// <summary>
    /// Null when the request failed.
    /// </summary>
    protected async Task<PerformanceStatus?> GetPerformanceStatusAsync(Uri serviceUri, CancellationToken cancellationToken)
        => await RequestAsync<PerformanceStatus?>(async () => await _httpService.Status.GetPerformanceStatusAsync(Parameters(serviceUri), cancellationToken));

    protected Task<IReadOnlyList<ChannelsGroup>?> GetChannelsGroupsAsync(Uri serviceUri)
        => RequestAsync(() => _httpService.ChannelsGroups.ReadAllDescriptionsAsync(Parameters(serviceUri), CancellationToken.None));

    protected Task<AccessSettings?> GetGroupAsync(Uri serviceUri)
        => RequestAsync(() => _httpService.Access.GetAccessSettingsAsync(Parameters(serviceUri), CancellationToken.None));

    protected Task<bool> UpdateGroupsAsync(Uri serviceUri, AccessSettings accessSettings)
        => RequestAsync(() => _httpService.Access.SetAccessSettingsAsync(accessSettings, Parameters(serviceUri), CancellationToken.None));

    protected Task<bool> SetParsecSettingsAsync(Uri serviceUri, ParsecSettings parsecSettings)
        => RequestAsync(() => _httpService.Integrations.UpdateParsecSettingsAsync(parsecSettings, Parameters(serviceUri), CancellationToken.None));

    protected Task<KafkaConfiguration?> SetKafkaSettingsAsync(Uri serviceUri, KafkaConfiguration kafkaConfiguration)
        => RequestAsync(() => _httpService.Integrations.UpdateKafkaConfigurationAsync(kafkaConfiguration, Parameters(serviceUri), CancellationToken.None));

    protected Task<LicenseServerConfiguration?> GetLicenseServerSettingsAsync(Uri serviceUri, CancellationToken cancellationToken)
        => RequestAsync(() => _httpService.Integrations.GetLicenseServerConfigurationAsync(Parameters(serviceUri), cancellationToken));

    protected Task<LicenseServerConfiguration?> SetLicenseServerSettingsAsync(Uri serviceUri, LicenseServerConfiguration configuration, CancellationToken cancellationToken)
        => RequestAsync(() => _httpService.Integrations.UpdateLicenseServerConfigurationAsync(configuration, Parameters(serviceUri), cancellationToken));

    protected Task<AlprCoreLicenseServerConfiguration?> GetAlprCoreLicenseServerSettingsAsync(Uri serviceUri)
        => RequestAsync(() => _httpService.Integrations.GetAlprCoreLicenseServerConfigurationAsync(Parameters(serviceUri), CancellationToken.None));

    protected Task<AlprCoreLicenseServerConfiguration?> SetAlprCoreLicenseServerSettingsAsync(Uri serviceUri, AlprCoreLicenseServerConfiguration configuration)
        => RequestAsync(() => _httpService.Integrations.UpdateAlprCoreLicenseServerConfigurationAsync(configuration, Parameters(serviceUri), CancellationToken.None));

    protected Task<IReadOnlyList<MigrationData>?> GetServiceMigrationsAsync(Uri serviceUri, CancellationToken cancellationToken)
        => RequestAsync(() => _httpService.ServiceMigrations.GetMigrationsAsync(Parameters(serviceUri), cancellationToken));

    protected Task<MigrationDataInfo?> GetStatusMigrationsAsync(Uri serviceUri, string idMigration, CancellationToken cancellationToken)
        => RequestAsync(() => _httpService.ServiceMigrations.GetStatusMigrationAsync(idMigration, Parameters(serviceUri), cancellationToken));

    protected Task<MigrationDataReport?> GetReportMigrationsAsync(Uri serviceUri, string idMigration, CancellationToken cancellationToken = default, bool needDetail = false)
        => RequestAsync(() => _httpService.ServiceMigrations.GetReportMigrationsAsync(idMigration, Parameters(serviceUri), cancellationToken, needDetail));

    protected Task<bool> RunMigrationsAsync(Uri serviceUri, string idMigration, CancellationToken cancellationToken)
        => RequestAsync(() => _httpService.ServiceMigrations.RunMigrationsAsync(idMigration, Parameters(serviceUri), cancellationToken));

    protected Task<bool> CancelMigrationsAsync(Uri serviceUri, string idMigration, CancellationToken cancellationToken)
        => RequestAsync(() => _httpService.ServiceMigrations.CancelMigrationsAsync(idMigration, Parameters(serviceUri), cancellationToken));

    protected async Task<IReadOnlyList<ChannelInfo>> GetChannelsInfoAsync(AnalyticServiceHttp httpService, Uri serviceUri)
        => await RequestAsync(() => httpService.Channels.GetAnalyticsChannelsInfoAsync(Parameters(serviceUri), CancellationToken.None)) ?? [];

    protected Task<Channel?> GetAnalyticsChannelAsync(Uri serviceUri, int channelId, CancellationToken cancellationToken = default)
        => RequestAsync(() => _httpService.Channels.GetAnalyticsChannelAsync(channelId, Parameters(serviceUri), cancellationToken));

    protected Task<Channel?> CreateAnalyticsChannelAsync(Uri serviceUri, Channel channel)
        => RequestAsync(() => _httpService.Channels.CreateAnalyticsChannelAsync(channel, Parameters(serviceUri), CancellationToken.None));

    protected Task<bool> UpdateAnalyticsChannelAsync(Uri serviceUri, int channelId, Channel channel)
        => RequestAsync(() => _httpService.Channels.UpdateAnalyticsChannelAsync(channelId, channel, Parameters(serviceUri), CancellationToken.None));

    protected Task<bool> DeleteAnalyticsChannelAsync(Uri serviceUri, int channelId)
        => RequestAsync(() => _httpService.Channels.DeleteAnalyticsChannelAsync(channelId, Parameters(serviceUri), CancellationToken.None));

    protected Task<bool> ResetAnchorsVectorsAsync(Uri serviceUri, int channelId)
        => RequestAsync(() => _httpService.Channels.ResetAnchorsVectors(channelId, Parameters(serviceUri), CancellationToken.None));

    protected Task<bool> DeleteMultipleAnalyticsChannelAsync(Uri serviceUri, IReadOnlyList<int> channelIds)
        => RequestAsync(() => _httpService.Channels.DeleteMultipleAnalyticsChannelAsync(channelIds, Parameters(serviceUri), CancellationToken.None));

    protected Task<IReadOnlyList<int>?> DuplicateAnalyticsChannelAsync(Uri serviceUri, IReadOnlyList<int> channelIds)
        => RequestAsync(() => _httpService.Channels.CopyMultipleAnalyticsChannelAsync(channelIds, Parameters(serviceUri), CancellationToken.None));

    protected Task<bool> ChangeStateMultipleAnalyticsChannelAsync(Uri serviceUri, IReadOnlyList<int> channelIds, bool isEnabled)
        => RequestAsync(() => isEnabled
            ? _httpService.Channels.EnableMultipleAnalyticsChannelAsync(channelIds, Parameters(serviceUri), CancellationToken.None)
            : _httpService.Channels.DisableMultipleAnalyticsChannelAsync(channelIds, Parameters(serviceUri), CancellationToken.None));

    protected Task<Exception?> CheckDBConnectionAsync(Uri serviceUri, StorageConnectionSettings connection, CancellationToken cancellationToken)
        => RequestAsync(() => _httpService.Storage.CheckStorageConnectionAsync(
            new StorageConnectionCheckSettings(connection, TimeSpan.FromSeconds(10)), Parameters(serviceUri), cancellationToken));

    protected Task<FaceRecognitionLicenseInfo?> GetLicenseInfoAsync(Uri serviceUri, CancellationToken cancellationToken)
        => RequestAsync(() => _httpService.FaceRecognition.GetLicenseInfoAsync(Parameters(serviceUri), cancellationToken));

    protected Task<IReadOnlyList<PersonData>?> GetAllPersonsAsync(Uri serviceUri, CancellationToken cancellationToken)
        => RequestAsync(() => _httpService.FaceRecognition.GetAllPersonsAsync(Parameters(serviceUri), cancellationToken));

    protected Task<IReadOnlyList<PersonGroup>?> GetAllGroupListAsync(Uri serviceUri, CancellationToken cancellationToken = default)
        => RequestAsync(() => _httpService.FaceRecognition.GetAllGroupsAsync(Parameters(serviceUri), cancellationToken));

    protected Task<bool> DeletePerson(Uri serviceUri, ModifyObjectRequest request)
        => RequestAsync(() => _httpService.FaceRecognition.DeletePersonAsync(request, Parameters(serviceUri), CancellationToken.None));

    protected Task<bool> RestorePerson(Uri serviceUri, ModifyObjectRequest request)
        => RequestAsync(() => _httpService.FaceRecognition.RestorePersonAsync(request, Parameters(serviceUri), CancellationToken.None));

    protected Task<bool> UpdateGroupList(Uri serviceUri, IReadOnlyList<PersonGroup> groups)
        => RequestAsync(() => _httpService.FaceRecognition.SetAllGroupsAsync(groups, Parameters(serviceUri), CancellationToken.None));

    protected Task<bool> UpdateStorageSettingsAsync(Uri serviceUri, StorageSettings storageSettings)
        => RequestAsync(() => _httpService.Storage.UpdateStorageSettingsAsync(storageSettings, Parameters(serviceUri), CancellationToken.None));
}
