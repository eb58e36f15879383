/*
 * Keeps a server status screen up to date by polling the active analytics server every three
 * seconds for performance, process, system, channel and license data, and publishes the results as
 * bindable properties. It also lets the user switch license checking between local mode and a
 * remote license server, and it checks the host and port inputs through IDataErrorInfo.
 * OnModelInitalized calls Initialize, which reads the server's feature flags once and fills the
 * license values from the cached model data. Initialize then starts a background read of the
 * license server settings and the polling timer. Reads and writes of the license server settings
 * run one at a time behind a semaphore. Each timer tick runs GetStatistic, which skips the tick if
 * the previous poll is still running.
 */
namespace ConfigGUI.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Input;

    using Config.GUI.Helpers.Wpf;

    using ConfigGUI.Model.Data;
    using ConfigGUI.Utils;
    using ConfigGUI.View;
    using ConfigGUI.ViewModel.Base;
    using ConfigGUI.ViewModel.EditChannelModules.Statistic;

    using TelreRex.Analytics.SDK;
    using TelreRex.Analytics.SDK.Http;

    using ChannelStatus = ConfigGUI.ViewModel.EditChannelModules.Statistic.ChannelStatus;
    using ServerStatus = TelreRex.Analytics.SDK.ServerStatus;

    public sealed class ServerStatusViewModel : HttpServiceViewModel<ConfigGUI.View.ServerStatus, DataModel>
        , IDataErrorInfo
    {
        /// <summary>
        /// Accepts either a dotted IPv4 address whose four octets are each 0–255, or a host name of
        /// one or more dot-terminated labels, each 1–63 letters, digits or hyphens and not starting
        /// or ending with a hyphen, followed by a final label of 2–6 letters. A single-label name
        /// such as "localhost" does not match.
        /// </summary>
        private readonly Regex _ipValidationRegex =
            new (
                @"^(?:(?:25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\.){3}(?:25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)$|^((?!-)[A-Za-z0-9-]{1,63}(?<!-)\.)+[A-Za-z]{2,6}$");

        /// <summary>
        /// Both license command predicates return this flag. SetLicenseServerSettingsAsync clears
        /// it while a write is in progress and restores it in its finally block.
        /// </summary>
        private bool _canChangeLicenseServer = true;

        /// <summary>
        /// Created in Initialize and disposed in Dispose. It holds null! until Initialize runs.
        /// </summary>
        private Timer _timer = null!;

        /// <summary>
        /// Feature flags are read once in Initialize from the active server's data. They decide
        /// whether performance status is polled and which license detector dictionary is read.
        /// </summary>
        private bool _isPerformanceSupported;

        private bool _isExtendedDetectorsInfoSupported;

        private ObservableCollection<ChannelStatus> _channelStatuses = null!;

        private ulong _memoryUsage;

        private double _cpuUsage;

        /// <summary>
        /// Initialize resets this to false. It only becomes true once a server status that carries
        /// SystemInfo has been applied.
        /// </summary>
        private bool _isSystemInfoInitialized;

        private bool _hasFramesDroppedPerPeriodInfo;

        private bool _supportSysInfo;

        private string? _cpuName;

        private int _cpuNumberOfCores;

        private int _cpuNumberOfProcessors;

        private string? _osCaption;

        private string? _osVersion;

        private string? _osVersionCore;

        private string? _osArchitecture;

        private string? _processArchitecture;

        private string? _memoryCapacity;

        private string? _memoryEngagedCapacity;

        private ObservableCollection<GpuInfoStatus> _gpuInfoStatuses = null!;

        private ObservableCollection<EthernetInfoStatus> _ethernetInfoStatuses = null!;

        private string? _apiVersion;

        private LicenseType _licenseType;

        private DateTime? _licenseExpired;

        private DateTime? _serverStartTime;

        private MessageBusInfo? _messageBusInfo;

        private int _channelCount;

        private IReadOnlyDictionary<AnalyticsDetectorType, AboutDetector> _availableDetectors = null!;

        private IReadOnlyDictionary<AnalyticsDetectorOption, int> _faceRecognitionavailableOptions = null!;

        private IReadOnlyDictionary<AnalyticsDetectorOption, int> _countryGroupsAvailableOptions = null!;

        private IReadOnlyDictionary<AnalyticsDetectorOption, int> _standaloneAvailableOptions = null!;

        /// <summary>
        /// Nullable because the license info's report dictionary is read with a null-conditional,
        /// so it stays null when the server sends no reports.
        /// </summary>
        private IReadOnlyDictionary<AnalyticsReportType, int>? _availableReports;

        /// <summary>
        /// Starts expanded. Each SourceDetailCollapseCommand call flips it.
        /// </summary>
        private bool _sourceDetailVisible = true;

        private PerformanceStatus? _performanceStatus;

        private string? _licenseServerHost;

        /// <summary>
        /// Default port shown until the server reports a license server URL that parses as an
        /// absolute URI.
        /// </summary>
        private int _licenseServerPort = 5066;

        private string? _licenseServerPassword;

        /// <summary>
        /// IsLocalLicense and IsRemoteLicense act as a radio pair. Every code path that sets them
        /// assigns opposite values, but both are false before the first settings read finishes.
        /// </summary>
        private bool _isLocalLicense;

        private bool _isRemoteLicense;

        /// <summary>
        /// Set by GetLicenseServerSettingsAsync from the server's feature flags.
        /// SetLicenseServerSettingsAsync does nothing while it is false.
        /// </summary>
        private bool _licenseServerIsSupported;

        /// <summary>
        /// Holds only the first license-check error that mentions the license server, or null when
        /// there is none.
        /// </summary>
        private string? _licenseError;

        /// <summary>
        /// Count of one, so the initial settings read and any writes queued by the commands never
        /// overlap. A write triggered early waits until the read has filled in host, port and mode.
        /// </summary>
        private readonly SemaphoreSlim _licenseSemaphore = new(1, 1);

        /// <summary>
        /// Re-entrancy guard for timer ticks. A tick that fires while the previous poll is still
        /// awaiting a response returns at once, so polls never stack up when the server is slow.
        /// </summary>
        private bool _isAction;

        /// <summary>
        /// The collections must exist before ViewChannelStatuses wraps ChannelStatuses. IsConnect
        /// stays true until the first poll finishes, because GetStatistic's finally block clears
        /// it.
        /// </summary>
        public ServerStatusViewModel(AnalyticServiceHttp httpService)
            : base(httpService)
        {
            ChannelStatuses = [];
            GpuInfoStatuses = [];
            EthernetInfoStatuses = [];
            IsConnect = true;

            SourceDetailCollapseCommand = new CommandHandler(SourceDetailCollapse);
            // The view wraps this exact collection instance. SetValuesFromServerStatus therefore
            // refills ChannelStatuses in place with Clear/Add rather than replacing it, which
            // keeps the view attached.
            ViewChannelStatuses = new ListCollectionView(ChannelStatuses);
            // Apply and switch-to-remote share the same predicate, so both are blocked together
            // while a write runs.
            ApplyLicenseServerCommand = new CommandHandler(ApplyLicenseServer, CanSetRemote);
            RemoteLicenseCommand = new CommandHandler(SetRemoteLicense, CanSetRemote);
            LocalLicenseCommand = new CommandHandler(SetLocalLicense, CanSetLocal);
        }

        public ICollectionView ViewChannelStatuses { get; }

        public ObservableCollection<ChannelStatus> ChannelStatuses
        {
            get => _channelStatuses;
            private set => RaisePropertyChanged(ref _channelStatuses, value);
        }

        public ulong MemoryUsage
        {
            get => _memoryUsage;
            private set => RaisePropertyChanged(ref _memoryUsage, value);
        }

        public double CpuUsage
        {
            get => _cpuUsage;
            private set => RaisePropertyChanged(ref _cpuUsage, value);
        }

        public bool IsSystemInfoInitialized
        {
            get => _isSystemInfoInitialized;
            private set => RaisePropertyChanged(ref _isSystemInfoInitialized, value);
        }

        public bool HasFramesDroppedPerPeriodInfo
        {
            get => _hasFramesDroppedPerPeriodInfo;
            private set => RaisePropertyChanged(ref _hasFramesDroppedPerPeriodInfo, value);
        }

        public bool SupportSysInfo
        {
            get => _supportSysInfo;
            private set => RaisePropertyChanged(ref _supportSysInfo, value);
        }

        public string? CpuName
        {
            get => _cpuName;
            private set => RaisePropertyChanged(ref _cpuName, value);
        }

        public int CpuNumberOfCores
        {
            get => _cpuNumberOfCores;
            private set => RaisePropertyChanged(ref _cpuNumberOfCores, value);
        }

        public int CpuNumberOfProcessors
        {
            get => _cpuNumberOfProcessors;
            private set => RaisePropertyChanged(ref _cpuNumberOfProcessors, value);
        }

        public string? OsCaption
        {
            get => _osCaption;
            private set => RaisePropertyChanged(ref _osCaption, value);
        }

        public string? OsVersion
        {
            get => _osVersion;
            private set => RaisePropertyChanged(ref _osVersion, value);
        }

        public string? OsVersionCore
        {
            get => _osVersionCore;
            private set => RaisePropertyChanged(ref _osVersionCore, value);
        }

        public string? OsArchitecture
        {
            get => _osArchitecture;
            private set => RaisePropertyChanged(ref _osArchitecture, value);
        }

        public string? ProcessArchitecture
        {
            get => _processArchitecture;
            private set => RaisePropertyChanged(ref _processArchitecture, value);
        }

        public string? MemoryCapacity
        {
            get => _memoryCapacity;
            private set => RaisePropertyChanged(ref _memoryCapacity, value);
        }

        public string? MemoryEngagedCapacity
        {
            get => _memoryEngagedCapacity;
            private set => RaisePropertyChanged(ref _memoryEngagedCapacity, value);
        }

        public ObservableCollection<GpuInfoStatus> GpuInfoStatuses
        {
            get => _gpuInfoStatuses;
            private set => RaisePropertyChanged(ref _gpuInfoStatuses, value);
        }

        public ObservableCollection<EthernetInfoStatus> EthernetInfoStatuses
        {
            get => _ethernetInfoStatuses;
            private set => RaisePropertyChanged(ref _ethernetInfoStatuses, value);
        }

        public string? ApiVersion
        {
            get => _apiVersion;
            private set => RaisePropertyChanged(ref _apiVersion, value);
        }

        public LicenseType LicenseType
        {
            get => _licenseType;
            private set => RaisePropertyChanged(ref _licenseType, value);
        }

        public DateTime? LicenseExpired
        {
            get => _licenseExpired;
            private set => RaisePropertyChanged(ref _licenseExpired, value);
        }

        public DateTime? ServerStartTime
        {
            get => _serverStartTime;
            private set => RaisePropertyChanged(ref _serverStartTime, value);
        }

        public MessageBusInfo? MessageBusInfo
        {
            get => _messageBusInfo;
            // MessageBusHasInfo is computed from this property, so its change notification is
            // raised by hand after each assignment.
            private set
            {
                RaisePropertyChanged(ref _messageBusInfo, value);
                OnPropertyChanged(nameof(MessageBusHasInfo));
            }
        }

        /// <summary>
        /// The null-conditional chain gives null when there is no bus info or no processor
        /// statistics, and null &gt; 0 is false. The result is true only for a non-empty statistics
        /// collection.
        /// </summary>
        public bool MessageBusHasInfo => MessageBusInfo?.ProcessorStastics?.Count > 0;

        public int ChannelCount
        {
            get => _channelCount;
            private set => RaisePropertyChanged(ref _channelCount, value);
        }

        public IReadOnlyDictionary<AnalyticsDetectorType, AboutDetector> AvailableDetectors
        {
            get => _availableDetectors;
            private set => RaisePropertyChanged(ref _availableDetectors, value);
        }

        public IReadOnlyDictionary<AnalyticsDetectorOption, int> FaceRecognitionAvailableOptions
        {
            get => _faceRecognitionavailableOptions;
            private set => RaisePropertyChanged(ref _faceRecognitionavailableOptions, value);
        }

        public IReadOnlyDictionary<AnalyticsDetectorOption, int> CountryGroupsAvailableOptions
        {
            get => _countryGroupsAvailableOptions;
            private set => RaisePropertyChanged(ref _countryGroupsAvailableOptions, value);
        }

        public IReadOnlyDictionary<AnalyticsDetectorOption, int> StandaloneAvailableOptions
        {
            get => _standaloneAvailableOptions;
            private set => RaisePropertyChanged(ref _standaloneAvailableOptions, value);
        }

        public IReadOnlyDictionary<AnalyticsReportType, int>? AvailableReports
        {
            get => _availableReports;
            private set => RaisePropertyChanged(ref _availableReports, value);
        }

        public bool SourceDetailVisible
        {
            get => _sourceDetailVisible;
            private set => RaisePropertyChanged(ref _sourceDetailVisible, value);
        }

        public PerformanceStatus? PerformanceStatus
        {
            get => _performanceStatus;
            private set => RaisePropertyChanged(ref _performanceStatus, value);
        }

        public string? LicenseServerHost
        {
            get => _licenseServerHost;
            // Notifies the apply command whenever the host is edited so the UI can re-query
            // whether the command may run.
            set
            {
                ((CommandHandler)ApplyLicenseServerCommand).RaiseCanExecuteChanged();
                RaisePropertyChanged(ref _licenseServerHost, value);
            }
        }

        public int LicenseServerPort
        {
            get => _licenseServerPort;
            // Like the host setter, this re-queries the apply command on every port edit.
            set
            {
                ((CommandHandler)ApplyLicenseServerCommand).RaiseCanExecuteChanged();
                RaisePropertyChanged(ref _licenseServerPort, value);
            }
        }

        public string? LicenseServerPassword
        {
            get => _licenseServerPassword;
            set => RaisePropertyChanged(ref _licenseServerPassword, value);
        }

        public bool IsLocalLicense
        {
            get => _isLocalLicense;
            set => RaisePropertyChanged(ref _isLocalLicense, value);
        }

        public bool IsRemoteLicense
        {
            get => _isRemoteLicense;
            set => RaisePropertyChanged(ref _isRemoteLicense, value);
        }

        public bool LicenseServerIsSupported
        {
            get => _licenseServerIsSupported;
            private set => RaisePropertyChanged(ref _licenseServerIsSupported, value);
        }

        public string? LicenseError
        {
            get => _licenseError;
            set => RaisePropertyChanged(ref _licenseError, value);
        }

        public ICommand SourceDetailCollapseCommand { get; }

        public ICommand RemoteLicenseCommand { get; }

        public ICommand LocalLicenseCommand { get; }

        public ICommand ApplyLicenseServerCommand { get; }

        /// <summary>
        /// Local and remote switching use the same flag, so neither is offered while a license
        /// settings write is in progress.
        /// </summary>
        private bool CanSetLocal() => _canChangeLicenseServer;

        private bool CanSetRemote() => _canChangeLicenseServer;

        /// <summary>
        /// Unlike SetLicenseServerMode, this always forces remote mode and sends the settings even
        /// when remote is already selected, so edited host, port or password values get pushed. The
        /// write runs fire-and-forget on the thread pool.
        /// </summary>
        private void ApplyLicenseServer()
        {
            IsLocalLicense = false;
            IsRemoteLicense = true;

            _ = Task.Run(SetLicenseServerSettingsAsync);
        }

        private void SetLocalLicense()
        {
            SetLicenseServerMode(isLocal: true);
        }

        private void SetRemoteLicense()
        {
            SetLicenseServerMode(isLocal: false);
        }

        /// <summary>
        /// Returns early when the requested mode is already active. For example, isLocal = true
        /// with IsLocalLicense true and IsRemoteLicense false sends nothing. If both flags are
        /// still false because the initial read has not finished, the check fails and the write
        /// goes ahead, queued behind the read by the semaphore.
        /// </summary>
        private void SetLicenseServerMode(bool isLocal)
        {
            if (IsLocalLicense == isLocal && IsRemoteLicense != isLocal)
            {
                return;
            }

            IsLocalLicense = isLocal;
            IsRemoteLicense = !isLocal;

            _ = Task.Run(SetLicenseServerSettingsAsync);
        }

        private void SourceDetailCollapse()
        {
            SourceDetailVisible = !SourceDetailVisible;
        }

        /// <summary>
        /// Called once the model is available, so Initialize can read Model.Data.ActiveServer.
        /// </summary>
        protected override void OnModelInitalized()
        {
            base.OnModelInitalized();

            Initialize();
        }

        /// <summary>
        /// The order matters. The feature flags must be set before SetValuesFromLicenseInfo, which
        /// reads _isExtendedDetectorsInfoSupported, and before the timer starts, because
        /// GetStatistic reads _isPerformanceSupported.
        /// </summary>
        private void Initialize()
        {
            var serverData = Model.Data.ActiveServer.Data;

            _isPerformanceSupported = VersionHelper.IsSupport(serverData, ServerFeatures.IsPerformanceStatusSupported);
            _isExtendedDetectorsInfoSupported = VersionHelper.IsSupport(serverData, ServerFeatures.IsExtendedDetectorsInfoSupported);

            ApiVersion = serverData.ServerInfo.ApiVersion;
            // Fills the license values from the cached server data so they appear before the first
            // poll returns.
            SetValuesFromLicenseInfo(serverData.LicenseInfo);
            IsSystemInfoInitialized = false;

            HasFramesDroppedPerPeriodInfo = VersionHelper.IsSupport(serverData, ServerFeatures.HasFramesDroppedPerPeriodInfo);
            _ = Task.Run(GetLicenseServerSettingsAsync);

            // A due time of zero runs the first poll at once, then every 3 seconds. Timer
            // callbacks run on thread-pool threads, not the UI thread.
            _timer = new Timer(_ => GetStatistic(), null, TimeSpan.Zero, TimeSpan.FromSeconds(3));
        }

        private async Task GetLicenseServerSettingsAsync()
        {
            await _licenseSemaphore.WaitAsync();

            try
            {
                var serverData = Model.Data.ActiveServer.Data;
                LicenseServerIsSupported = VersionHelper.IsSupport(serverData, ServerFeatures.IsServerLicenseSupported);
                if (!LicenseServerIsSupported)
                {
                    IsRemoteLicense = false;
                    IsLocalLicense = true;

                    return;
                }

                var serviceUri = GetServerUri(serverData);

                // This is the two-argument overload that performs the request, not a recursive
                // call into this method.
                var licenseServer =
                    await GetLicenseServerSettingsAsync(serviceUri, CancellationToken.None);

                // A null or relative URL fails TryCreate, and in that case the host and port keep
                // their earlier values.
                if (Uri.TryCreate(licenseServer?.Url, UriKind.Absolute, out var uri))
                {
                    LicenseServerHost = uri.Host;
                    LicenseServerPort = (ushort)uri.Port;
                }

                LicenseServerPassword = licenseServer?.Password;

                var isRemote =
                    !string.IsNullOrWhiteSpace(LicenseServerHost)
                    && !string.IsNullOrWhiteSpace(LicenseServerPassword);
                IsRemoteLicense = isRemote;
                IsLocalLicense = !isRemote;
            }
            finally
            {
                _licenseSemaphore.Release();
            }
        }

        private async Task SetLicenseServerSettingsAsync()
        {
            await _licenseSemaphore.WaitAsync();

            try
            {
                _canChangeLicenseServer = false;
                var serverData = Model.Data.ActiveServer.Data;
                if (!LicenseServerIsSupported)
                {
                    return;
                }

                var serviceUri = GetServerUri(serverData);
                var configuration = IsRemoteLicense
                    ? new LicenseServerConfiguration(new UriBuilder(Uri.UriSchemeHttp, LicenseServerHost, LicenseServerPort).Uri.ToString(), LicenseServerPassword)
                    : new LicenseServerConfiguration(null, null);
                var newConfiguration = await SetLicenseServerSettingsAsync(serviceUri, configuration, CancellationToken.None);
                if (newConfiguration != null)
                {
                    SuccessStatus = "Настройки лицензирования были обновлены";
                }
            }
            catch
            {
                ConnectError = "Не удалось обновить настройки лицензирования!";
            }
            finally
            {
                // The semaphore is released before the flag is restored. The early return for
                // unsupported servers also passes through here, so the commands are always
                // re-enabled.
                _licenseSemaphore.Release();
                _canChangeLicenseServer = true;
            }
        }

        /// <summary>
        /// Stops the timer before base disposal so no new poll starts. A poll already in flight is
        /// not cancelled by this.
        /// </summary>
        public override void Dispose()
        {
            _timer.Dispose();
            _timer = null!;

            base.Dispose();
        }

        /// <summary>
        /// Each stage writes its results only while ConnectError is blank. An error from an earlier
        /// stage, or one set elsewhere, therefore stops later stages from applying data, and later
        /// failures never overwrite the first message. Exceptions are swallowed, and the finally
        /// block always releases the guard and clears IsConnect.
        /// </summary>
        private async void GetStatistic()
        {
            if (_isAction)
            {
                return;
            }

            _isAction = true;

            try
            {
                // Clearing at the start of each poll means a success message from a license update
                // is shown until the next tick, about 3 seconds later.
                SuccessStatus = null;
                var serverData = Model.Data.ActiveServer.Data;
                var serviceUri = GetServerUri(serverData);
                // Performance data is only requested when the server's features allow it.
                // Otherwise PerformanceStatus keeps its last value, which is null unless it was
                // set earlier.
                if (_isPerformanceSupported)
                {
                    PerformanceStatus = await GetPerformanceStatusAsync(serviceUri, CancellationToken.None).ConfigureAwait(true);
                }

                // The status request is versioned with the API version cached in the model, not a
                // freshly queried one.
                var apiVersion = VersionHelper.GetVersion(serverData.ServerInfo.ApiVersion);
                var serverStatus = await GetServerStatusAsync(serviceUri, apiVersion, CancellationToken.None).ConfigureAwait(true);
                if (serverStatus != null && string.IsNullOrWhiteSpace(ConnectError))
                {
                    SetValuesFromServerStatus(serverStatus);
                }
                else if (string.IsNullOrWhiteSpace(ConnectError))
                {
                    ConnectError = "Обновить статистику не удалось: ошибка обработки данных";
                }

                var licenseInfo = await GetServerLicenseAsync(serviceUri, CancellationToken.None).ConfigureAwait(true);
                // The response goes to the model before the null and error checks, so the model
                // receives it even when the on-screen license values are not refreshed.
                Model.Data.ActiveServer.UpdateLicenseInfo(licenseInfo);
                if (licenseInfo != null && string.IsNullOrWhiteSpace(ConnectError))
                {
                    SetValuesFromLicenseInfo(licenseInfo);
                }
                else if (string.IsNullOrWhiteSpace(ConnectError))
                {
                    ConnectError = "Не удалось получить информацию о лицензии";
                }

                var info = await GetServerLicenseCheckingInfoAsync(serviceUri, CancellationToken.None);
                // Gives null when there is no error list or no entry contains the marker text,
                // which clears a stale message once the license server becomes reachable again.
                LicenseError = info.Errors?.FirstOrDefault(x => x.Contains("Ошибка при обращении к серверу лицензий"));
            }
            catch (Exception)
            {
            }
            finally
            {
                _isAction = false;
                IsConnect = false;
            }
        }

        /// <summary>
        /// Returns to the main configuration screen, passing on the same model, container and HTTP
        /// service.
        /// </summary>
        protected override void Back()
        {
            base.Back();
            NavigationManager.NavigateTo<ConfigMain, ConfigMainViewModel, DataModel>(Model, ViewContainer, _httpService);
        }

        /// <summary>
        /// When SystemInfo is missing, the CPU, OS and memory properties keep their previous
        /// values, but the GPU and Ethernet lists are still replaced, with empty collections,
        /// because the new lists start empty.
        /// </summary>
        private void SetValuesFromServerStatus(ServerStatus serverStatus)
        {
            var newGpuInfoStatuses = new List<GpuInfoStatus>();
            var newEthernetInfoStatuses = new List<EthernetInfoStatus>();

            SupportSysInfo = serverStatus.SystemInfo != null;
            if (SupportSysInfo)
            {
                CpuName = serverStatus.SystemInfo.CpuInfo.Name;
                CpuNumberOfCores = serverStatus.SystemInfo.CpuInfo.NumberOfCores;
                CpuNumberOfProcessors = serverStatus.SystemInfo.CpuInfo.NumberOfProcessors;

                OsCaption = serverStatus.SystemInfo.WindowsInfo.Caption;
                OsVersion = serverStatus.SystemInfo.WindowsInfo.Version;
                OsVersionCore = serverStatus.SystemInfo.WindowsInfo.VersionCore;
                OsArchitecture = serverStatus.SystemInfo.WindowsInfo.Architecture;
                ProcessArchitecture = serverStatus.SystemInfo.WindowsInfo.ProcessArchitecture;

                MemoryCapacity = serverStatus.SystemInfo.MemoryInfo.Capacity;
                MemoryEngagedCapacity = serverStatus.SystemInfo.MemoryInfo.EngagedCapacity;

                newGpuInfoStatuses = serverStatus.SystemInfo.GpuInfo
                    .Select(
                        x => new GpuInfoStatus
                             {
                                 Name = x.Name,
                                 Capacity = x.Capacity,
                                 Status = x.Status,
                                 DriverVersion = x.DriverVersion,
                                 AdapterType = x.AdapterType,
                                 CudaVersion = x.CudaVersion
                             })
                    .ToList();

                // Adapters whose SpeedValue is zero or negative are left out.
                newEthernetInfoStatuses = serverStatus.SystemInfo.EthernetInfo.Where(x => x.SpeedValue > 0).Select(
                    x => new EthernetInfoStatus
                         {
                             Name = x.Name,
                             Ip = x.Ip,
                             Mask = x.Mask,
                             Gateway = x.Gateway,
                             Speed = x.Speed,
                             Type = x.Type
                         }).ToList();
                IsSystemInfoInitialized = true;
            }

            // Without process status, MemoryUsage and CpuUsage keep their last values.
            if (serverStatus.ProcessStatus != null)
            {
                MemoryUsage = serverStatus.ProcessStatus.MemoryUsage;
                CpuUsage = serverStatus.ProcessStatus.ProcessorUsage * 100;
            }

            ServerStartTime = serverStatus.ServerStartTime;
            MessageBusInfo = serverStatus.MessageBus;
            List<ChannelStatus> channelStatuses = new List<ChannelStatus>();
            if (serverStatus.Channels != null)
            {
                // Channels with no configured analytics channel of the same index in the active
                // server data are skipped. The rest are converted using that server data.
                foreach (var channel in serverStatus.Channels)
                {
                    var serverData = Model.Data.ActiveServer.Data;
                    var config = serverData.AnalyticsChannels.FirstOrDefault(c => c.Index == channel.AnalyticsChannelID);
                    if (config == null)
                    {
                        continue;
                    }

                    var channelStatus = channel.Convert(serverData);
                    channelStatuses.Add(channelStatus);
                }
            }

            // This method is reached from the timer's thread-pool callback, so the bound
            // collection is changed on the UI thread. Invoke blocks until the refill is done, and
            // the list is built beforehand so the UI thread only does Clear/Add.
            Application.Current.Dispatcher.Invoke(() =>
            {
                ChannelStatuses.Clear();
                foreach (var channelStatus in channelStatuses)
                {
                    ChannelStatuses.Add(channelStatus);
                }
            });
            // Unlike ChannelStatuses, these are replaced with new instances on each call and
            // announced through property change notifications.
            GpuInfoStatuses = new ObservableCollection<GpuInfoStatus>(newGpuInfoStatuses);
            EthernetInfoStatuses = new ObservableCollection<EthernetInfoStatus>(newEthernetInfoStatuses);
        }

        /// <summary>
        /// Detector entries come from the extended dictionary when the server supports it, which
        /// adds a reason for unsupported detectors, and from the plain license counts otherwise.
        /// The detector options are split into three groups by the predicates below. These
        /// predicates share no values, so each option lands in at most one group, and options
        /// matching none are not shown.
        /// </summary>
        private void SetValuesFromLicenseInfo(LicenseInfo licenseInfo)
        {
            LicenseType = licenseInfo.Type;
            LicenseExpired = licenseInfo.ExpiresAt;
            ChannelCount = licenseInfo.MaxChannelsCount;
            if (_isExtendedDetectorsInfoSupported)
            {
                AvailableDetectors = licenseInfo.ExtendedAvailableDetectors.ToDictionary(
                    r => r.Key,
                    r => new AboutDetector(
                        r.Value.LicenseCount,
                        GetUseCount(licenseInfo.UseDetectors, r.Key),
                        r.Value.NotSupportingReason));
            }
            else
            {
                AvailableDetectors = licenseInfo.AvailableDetectors.ToDictionary(
                    r => r.Key,
                    r => new AboutDetector(r.Value, GetUseCount(licenseInfo.UseDetectors, r.Key)));
            }

            CountryGroupsAvailableOptions = licenseInfo.AvailableOptions.Where(item => IsCountryGroupAvailableOptions(item.Key)).ToDictionary(item => item.Key, item => item.Value);
            FaceRecognitionAvailableOptions = licenseInfo.AvailableOptions.Where(item => IsFaceRecognitionAvailableOptions(item.Key)).ToDictionary(item => item.Key, item => item.Value);
            StandaloneAvailableOptions = licenseInfo.AvailableOptions.Where(item => IsStandaloneAvailableOptions(item.Key)).ToDictionary(item => item.Key, item => item.Value);
            AvailableReports = licenseInfo.AvailableReports?.ToDictionary(item => item.Key, item => item.Value);
        }

        /// <summary>
        /// Returns null rather than 0 when there is no usage dictionary or the detector has no
        /// entry, so "no usage data" stays separate from zero use.
        /// </summary>
        private static int? GetUseCount(IReadOnlyDictionary<AnalyticsDetectorType, int>? useDetectors, AnalyticsDetectorType analyticsDetectorType)
        {
            if (useDetectors == null)
            {
                return null;
            }

            return useDetectors.TryGetValue(analyticsDetectorType, out var count) ? count : null;
        }

        private static bool IsFaceRecognitionAvailableOptions(AnalyticsDetectorOption option)
            => option is AnalyticsDetectorOption.FaceEmotionsEstimator or AnalyticsDetectorOption.FaceGenderEstimator or AnalyticsDetectorOption.FaceAgeEstimator;

        private static bool IsStandaloneAvailableOptions(AnalyticsDetectorOption option)
            => option is AnalyticsDetectorOption.NeuroTracking or AnalyticsDetectorOption.DynamicMode or AnalyticsDetectorOption.SkeletonTracking or
                AnalyticsDetectorOption.NeuroTracking3D;

        private static bool IsCountryGroupAvailableOptions(AnalyticsDetectorOption option)
            => option is AnalyticsDetectorOption.RussiaGroupOption or
                AnalyticsDetectorOption.CisGroupOption or
                AnalyticsDetectorOption.AmericaGroupOption or
                AnalyticsDetectorOption.EuropeGroupOption or
                AnalyticsDetectorOption.AsiaGroupOption;

        /// <summary>
        /// Always null, so no whole-object error is reported. Only per-property errors from the
        /// indexer apply.
        /// </summary>
        public string Error => null!;

        /// <summary>
        /// Host errors are checked in order, blank first and format second, so an empty host
        /// reports the blank message. A port outside 1–65535, for example 0 or 70000, gives the
        /// range message. Any other property name, or valid input, yields null, which means no
        /// error.
        /// </summary>
        public string this[string name]
        {
            get
            {
                if (name == nameof(LicenseServerHost))
                {
                    if (string.IsNullOrWhiteSpace(LicenseServerHost))
                    {
                        return "Хост не может быть пустым.";
                    }

                    if (!IsValidUrl(LicenseServerHost))
                    {
                        return "Введите IP адрес или доменное имя";
                    }
                }

                if (name == nameof(LicenseServerPort) && LicenseServerPort is < 1 or > 65535)
                {
                    return "Введите значение от 1 до 65535";
                }

                return null!;
            }
        }

        private bool IsValidUrl(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                return false;
            }

            return _ipValidationRegex.IsMatch(url);
        }
    }
}
