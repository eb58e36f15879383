/*
 * Edits one channel's external video source. The host, port, login and password text fields are
 * combined into connection settings, which are written back to the channel's Source as an "onvif"
 * URI and used to fetch a snapshot, the device's detector list, WS-Discovery results and direct
 * device info. Fetched results go into the shared ExternalSourceState, whose revision changes
 * drive the discovered-host list and the rebuild of checkable detector items. Checking items
 * writes the chosen module names and mapped detectors back to the channel. OnParameterInitialized
 * wires all of this and starts a 10-second refresh loop, which Dispose stops before disposing the
 * HTTP clients.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Config.GUI.Helpers.Wpf;
using ConfigGUI.Model.Data;
using ConfigGUI.Services;
using ConfigGUI.View.EditChannelModules.ChannelSource;
using ConfigGUI.ViewModel.Base;
using TelreRex.Analytics.SDK.Http;
using TelreRex.Analytics.Core;
using System.Linq;
using System.Windows.Media.Imaging;

namespace ConfigGUI.ViewModel.EditChannelModules.EditChannelModules;

public sealed class EditChannelExternalSourceViewModel : HttpServiceViewModel<EditChannelExternalSource, DataModel>
{
    private const string DefaultHost = "localhost";
    private const int DefaultPort = 80;
    private const string DefaultLogin = "admin";
    private const string UnavailableDeviceInfoText = "Не удалось получить информацию об устройстве.";
    private static readonly TimeSpan AutoRefreshInterval = TimeSpan.FromSeconds(10);
    private static readonly TimeSpan OnvifDiscoveryTimeout = TimeSpan.FromSeconds(2);
    /// <summary>
    /// Shared empty list returned by DiscoveredHosts while there is no state, so bindings never
    /// receive null.
    /// </summary>
    private static readonly ObservableCollection<string> EmptyDiscoveredHosts = [];
    private ChannelInfo _channelInfo;
    /// <summary>
    /// Callback taken from the view context and invoked after each write to the channel; it may be
    /// null, hence the ?.Invoke calls.
    /// </summary>
    private Action _changeSource;
    private ExternalSourceState _externalSourceState;
    private string _host = DefaultHost;
    private string _port = DefaultPort.ToString();
    private string _login = DefaultLogin;
    private string _password = "admin";
    private CancellationTokenSource _autoRefreshCts;
    private bool _isDisposed;
    /// <summary>
    /// Set while RebuildExternalDetectors recreates items, so IsChecked changes raised during the
    /// rebuild do not overwrite the channel's saved module list.
    /// </summary>
    private bool _suppressDetectorSelectionUpdate;
    private ICommand _openAdminPanelCommand;
    private ICommand _refreshConnectionCommand;
    private readonly SokolScreenshotClient _sokolClient = new();
    private readonly OnvifDeviceInfoClient _onvifDeviceInfoClient = new();
    /// <summary>
    /// Starts as a completed task so StopAutoRefreshAsync can always await it, even before the loop
    /// has run.
    /// </summary>
    private Task _autoRefreshTask = Task.CompletedTask;
    private OnvifDiscoveredDevice _selectedDiscoveredDevice;
    private readonly ObservableCollection<ExternalSourceDetectorItemViewModel> _externalDetectors = new();
    private bool _isEventsMode;
    private bool _isRefreshInProgress;

    public EditChannelExternalSourceViewModel(AnalyticServiceHttp httpService)
        : base(httpService)
    {
    }

    public ObservableCollection<string> DiscoveredHosts => _externalSourceState?.DiscoveredHosts ?? EmptyDiscoveredHosts;

    public ObservableCollection<ExternalSourceDetectorItemViewModel> ExternalDetectors => _externalDetectors;

    /// <summary>
    /// Commands are created on first access and the same instance is returned afterwards.
    /// </summary>
    public ICommand OpenAdminPanelCommand => _openAdminPanelCommand ??= new CommandHandler(OpenAdminPanel);

    public ICommand RefreshConnectionCommand => _refreshConnectionCommand ??= new CommandHandler(RefreshConnection);

    /// <summary>
    /// Rebuilt from the four text fields on every access, so each check and each request uses the
    /// input as it is at that moment.
    /// </summary>
    private ExternalSourceConnectionSettings ConnectionSettings => ExternalSourceConnectionSettings.FromInput(Host, Port, Login, Password);

    /// <summary>
    /// Recomputed on every read, so each Device* property below builds a fresh snapshot, and
    /// raising their change notifications is enough to update the view.
    /// </summary>
    private ExternalSourceDeviceInfoSnapshot DeviceInfo => ExternalSourceDeviceInfoSnapshot.Create(
        SelectedDiscoveredDevice,
        ConnectionSettings.Host,
        ShouldShowUnavailableDeviceInfoMessage(),
        UnavailableDeviceInfoText);

    private OnvifDiscoveredDevice SelectedDiscoveredDevice
    {
        get => _selectedDiscoveredDevice;
        set
        {
            // Continues only when RaisePropertyChanged returns true, then notifies every property
            // derived from the selected device.
            if (!RaisePropertyChanged(ref _selectedDiscoveredDevice, value))
                return;

            OnPropertyChanged(nameof(HasDeviceInfo));
            OnPropertyChanged(nameof(HasDeviceInfoSection));
            OnPropertyChanged(nameof(DeviceHost));
            OnPropertyChanged(nameof(DeviceName));
            OnPropertyChanged(nameof(DeviceHardware));
            OnPropertyChanged(nameof(DeviceLocation));
            OnPropertyChanged(nameof(DeviceServiceAddress));
        }
    }

    public bool HasDeviceInfo => DeviceInfo.HasSelectedDevice;

    /// <summary>
    /// True when a device is resolved, or when a host is typed and discovery has already run
    /// without finding a matching device.
    /// </summary>
    public bool HasDeviceInfoSection => HasDeviceInfo || ShouldShowUnavailableDeviceInfoMessage();

    public string DeviceHost => DeviceInfo.Host;

    public string DeviceName => DeviceInfo.Name;

    public string DeviceHardware => DeviceInfo.Hardware;

    public string DeviceLocation => DeviceInfo.Location;

    public string DeviceServiceAddress => DeviceInfo.ServiceAddress;

    public string AdminPanelUrl => ConnectionSettings.BuildAdminPanelUrl();

    public bool HasAdminPanelUrl => !string.IsNullOrWhiteSpace(AdminPanelUrl);

    public bool IsEventsMode
    {
        get => _isEventsMode;
        set => RaisePropertyChanged(ref _isEventsMode, value);
    }

    /// <summary>
    /// Guard shared by manual and scheduled refreshes. While it is true, RefreshDataAsync returns
    /// at once instead of queueing another refresh.
    /// </summary>
    public bool IsRefreshInProgress
    {
        get => _isRefreshInProgress;
        private set => RaisePropertyChanged(ref _isRefreshInProgress, value);
    }

    public string Host
    {
        get => _host;
        set
        {
            // Host changes re-resolve the device by trimmed host, rewrite the channel source, then
            // notify everything that depends on the host.
            if (!RaisePropertyChanged(ref _host, value))
                return;

            UpdateSelectedDiscoveredDevice();
            UpdateSourceFromComponents();
            OnPropertyChanged(nameof(DeviceHost));
            OnPropertyChanged(nameof(HasDeviceInfoSection));
            OnPropertyChanged(nameof(AdminPanelUrl));
            OnPropertyChanged(nameof(HasAdminPanelUrl));
        }
    }

    public string Port
    {
        get => _port;
        set
        {
            // Port is kept as text; the numeric value is read through ConnectionSettings when a
            // URI or request is built.
            if (!RaisePropertyChanged(ref _port, value))
                return;

            UpdateSourceFromComponents();
            OnPropertyChanged(nameof(AdminPanelUrl));
            OnPropertyChanged(nameof(HasAdminPanelUrl));
        }
    }

    public string Login
    {
        get => _login;
        set
        {
            // Credential changes only rewrite the source URI; no other property is notified.
            if (!RaisePropertyChanged(ref _login, value))
                return;

            UpdateSourceFromComponents();
        }
    }

    public string Password
    {
        get => _password;
        set
        {
            if (!RaisePropertyChanged(ref _password, value))
                return;

            UpdateSourceFromComponents();
        }
    }

    protected override void OnParameterInitialized()
    {
        base.OnParameterInitialized();

        // Unpacks the channel, its change callback and the save-settings provider from Parameter.
        var context = ExternalSourceViewContext.From(Parameter);
        _channelInfo = context.ChannelInfo;
        _changeSource = context.ChangeSource;
        // The state may be null; every method that uses it checks for that first.
        _externalSourceState = _channelInfo.ExternalSourceState;
        if (_externalSourceState != null)
            _externalSourceState.PropertyChanged += ExternalSourceStateOnPropertyChanged;
        // Parsed values go through the public setters, so each field already rewrites the source.
        // If parsing fails, the default host, port and credentials remain.
        InitializeFromSource(_channelInfo.AnalyticsChannel.Source);
        // Writes the source once more, so even an unparsable saved source is replaced by a URI
        // built from the current fields.
        UpdateSourceFromComponents();
        ApplySelectedDiscoveredDevice();
        RebuildExternalDetectors();
        StartAutoRefresh();
        OnPropertyChanged(nameof(DiscoveredHosts));
        OnPropertyChanged(nameof(AdminPanelUrl));
        OnPropertyChanged(nameof(HasAdminPanelUrl));

        // Runs one full refresh (discovery, direct device info, cleared snapshot) when no
        // detectors are cached or no device matches the host. With no state, null == 0 is false,
        // but the selected device is null too, so the call is still made and RefreshDataAsync
        // returns immediately.
        if (_externalSourceState?.GetAvailableDetectorsSnapshot().Count == 0 || SelectedDiscoveredDevice == null)
            _ = RefreshConnectionDataAsync(true);

        context.SaveSettingsProvider.IsSaveBtnEnabled = true;
        _changeSource?.Invoke();
    }

    public override async void Dispose()
    {
        if (_isDisposed)
            return;

        _isDisposed = true;
        // Handlers are detached before the first await, so no state or detector event reaches this
        // instance while the loop is stopping.
        if (_externalSourceState != null)
            _externalSourceState.PropertyChanged -= ExternalSourceStateOnPropertyChanged;

        UnsubscribeFromExternalDetectors();
        // The loop is stopped before the clients are disposed, because each live refresh uses
        // _sokolClient.
        await StopAutoRefreshAsync();
        _sokolClient.Dispose();
        _onvifDeviceInfoClient.Dispose();
        base.Dispose();
    }

    /// <summary>
    /// One flag drives all three options: true means WS-Discovery, a direct device info request and
    /// clearing the old snapshot; false leaves only snapshot and detectors.
    /// </summary>
    private async Task RefreshConnectionDataAsync(bool includeDirectDeviceInfo)
    {
        await RefreshDataAsync(
            includeDirectDeviceInfo,
            includeDirectDeviceInfo,
            includeDirectDeviceInfo);
    }

    /// <summary>
    /// Scheduled refresh: the snapshot is not cleared, so the last image stays visible until a new
    /// one replaces it, and detectors are reloaded.
    /// </summary>
    private async Task RefreshLiveDataAsync()
    {
        await RefreshDataAsync(
            includeDiscovery: false,
            includeDirectDeviceInfo: false,
            clearSnapshotImage: false);
    }

    private async Task RefreshDataAsync(bool includeDiscovery, bool includeDirectDeviceInfo, bool clearSnapshotImage)
    {
        if (IsRefreshInProgress || _externalSourceState == null)
            return;

        IsRefreshInProgress = true;
        try
        {
            Task<OnvifDiscoveredDevice> directDeviceInfoTask = null;
            // Snapshot and detectors always run; they and any optional tasks run concurrently and
            // are awaited together.
            var refreshTasks = new List<Task>
            {
                RefreshSnapshotAsync(clearSnapshotImage),
                RefreshDetectorsAsync(),
            };

            if (includeDiscovery)
                refreshTasks.Add(RefreshDiscoveredDevicesAsync());

            if (includeDirectDeviceInfo)
            {
                directDeviceInfoTask = LoadCurrentDeviceInfoAsync();
                refreshTasks.Add(directDeviceInfoTask);
            }

            // Each of these tasks handles its own failures, so this await normally completes even
            // when the device is unreachable.
            await Task.WhenAll(refreshTasks);

            // Direct device info is merged only after discovery has finished, and the selection is
            // then re-resolved, even when the request returned null.
            if (directDeviceInfoTask != null)
            {
                var directDeviceInfo = await directDeviceInfoTask;
                if (directDeviceInfo != null)
                {
                    Log($"Applying direct ONVIF device info for host '{directDeviceInfo.Host}'.");
                    _externalSourceState.UpsertDiscoveredDevice(directDeviceInfo);
                }

                ApplySelectedDiscoveredDevice();
            }
        }
        finally
        {
            // Cleared in finally, so a failed refresh does not block later ones.
            IsRefreshInProgress = false;
        }
    }

    private async void RefreshConnection()
    {
        // Manual refresh with false, which traces to RefreshDataAsync(false, false, false): only
        // snapshot (kept visible) and detectors.
        await RefreshConnectionDataAsync(false);
    }

    private void StartAutoRefresh()
    {
        // A second call while the loop exists does nothing.
        if (_autoRefreshCts != null)
            return;

        _autoRefreshCts = new CancellationTokenSource();
        // The loop task is kept rather than awaited so StopAutoRefreshAsync can wait for it later.
        _autoRefreshTask = RunAutoRefreshLoopAsync(_autoRefreshCts.Token);
        Log("Started scheduled external source refresh loop.");
    }
    private async Task StopAutoRefreshAsync()
    {
        if (_autoRefreshCts == null)
            return;

        Log("Stopping scheduled external source refresh loop.");
        // Cancels first, then waits at most 2 seconds. A refresh already in flight does not
        // receive the token, so on timeout the wait is abandoned and the fields are reset anyway.
        await _autoRefreshCts.CancelAsync();
        try
        {
            await _autoRefreshTask.WaitAsync(TimeSpan.FromSeconds(2));
        }
        catch (TimeoutException)
        {
        }
        catch (OperationCanceledException)
        {
        }
        _autoRefreshCts.Dispose();
        _autoRefreshCts = null;
        _autoRefreshTask = Task.CompletedTask;
    }

    private async Task RunAutoRefreshLoopAsync(CancellationToken cancellationToken)
    {
        try
        {
            // The first tick comes after 10 seconds, so the loop makes no immediate request; the
            // initial fetch comes from OnParameterInitialized. Ticks missed during a long refresh
            // are merged by PeriodicTimer.
            using var timer = new PeriodicTimer(AutoRefreshInterval);
            // Cancellation makes WaitForNextTickAsync throw OperationCanceledException, which is
            // swallowed below to end the loop.
            while (await timer.WaitForNextTickAsync(cancellationToken))
            {
                // Ticks are skipped while the host is blank or the port is not positive.
                if (!CanRefreshLiveData())
                    continue;

                await RefreshLiveDataAsync();
            }
        }
        catch (OperationCanceledException)
        {
        }
    }

    private bool CanRefreshLiveData()
    {
        return _externalSourceState != null
               && !string.IsNullOrWhiteSpace(ConnectionSettings.Host)
               && ConnectionSettings.Port > 0;
    }

    private void InitializeFromSource(string source)
    {
        // A source that fails to parse leaves the current fields unchanged.
        if (!ExternalSourceConnectionSettings.TryParse(source, out var settings))
            return;

        ApplyConnectionSettings(settings);
    }

    private void UpdateSelectedDiscoveredDevice()
    {
        // Whitespace-only hosts become empty before the lookup; a host that is not found sets the
        // selection to null.
        var host = GetTrimmedHost();
        Log($"Trying to resolve device info for host '{host}'.");
        SelectedDiscoveredDevice = _externalSourceState != null
                                   && _externalSourceState.TryGetDevice(host, out var device)
            ? device
            : null;
        Log(SelectedDiscoveredDevice == null
            ? $"Device info for host '{host}' is unavailable."
            : $"Device info for host '{host}' resolved. Name='{SelectedDiscoveredDevice.Name}', Hardware='{SelectedDiscoveredDevice.Hardware}', Location='{SelectedDiscoveredDevice.Location}', Service='{SelectedDiscoveredDevice.ServiceAddress}'.");
    }

    private void ApplySelectedDiscoveredDevice()
    {
        UpdateSelectedDiscoveredDevice();
    }

    private void ExternalSourceStateOnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            // The unavailable-message rule reads DevicesRevision, so section visibility is
            // re-evaluated together with the host list.
            case nameof(ExternalSourceState.DevicesRevision):
                OnPropertyChanged(nameof(DiscoveredHosts));
                OnPropertyChanged(nameof(HasDeviceInfoSection));
                break;
            case nameof(ExternalSourceState.AvailableDetectorsRevision):
                RebuildExternalDetectors();
                break;
        }
    }

    private void UpdateSourceFromComponents()
    {
        // Skipped until OnParameterInitialized has set _channelInfo.
        if (_channelInfo?.AnalyticsChannel == null)
            return;

        _channelInfo.AnalyticsChannel.Source = ConnectionSettings.BuildSourceUri("onvif");
        _changeSource?.Invoke();
    }

    private async Task RefreshDiscoveredDevicesAsync()
    {
        if (_externalSourceState == null)
            return;

        // The in-progress flag lives on the shared state for the view; the probe has a 2-second
        // timeout and no cancellation token.
        _externalSourceState.IsOnvifDiscoveryInProgress = true;
        Log("Starting WS-Discovery probe.");
        try
        {
            var discovery = new OnvifDeviceDiscovery();
            var devices = await discovery.DiscoverDevicesAsync(OnvifDiscoveryTimeout, CancellationToken.None);
            _externalSourceState.SetDiscoveredDevices(devices);
            Log($"WS-Discovery finished. DevicesFound={devices.Count}.");
        }
        catch
        {
            // Any discovery failure replaces the list with an empty one.
            _externalSourceState.SetDiscoveredDevices(Array.Empty<OnvifDiscoveredDevice>());
            Log("WS-Discovery failed. DevicesFound=0.");
        }
        finally
        {
            _externalSourceState.IsOnvifDiscoveryInProgress = false;
        }
    }

    private async Task<OnvifDiscoveredDevice> LoadCurrentDeviceInfoAsync()
    {
        try
        {
            // Settings are read once so all four values come from the same snapshot of the fields.
            // Any failure is logged and returned as null, which RefreshDataAsync treats as having
            // no direct info.
            var connectionSettings = ConnectionSettings;
            return await _onvifDeviceInfoClient.GetDeviceAsync(
                connectionSettings.Host,
                connectionSettings.Port,
                connectionSettings.Login,
                connectionSettings.Password,
                CancellationToken.None);
        }
        catch (Exception ex)
        {
            Log($"Direct ONVIF device info request failed. {ex}");
            return null;
        }
    }

    private async Task RefreshSnapshotAsync(bool clearSnapshotImage)
    {
        if (_externalSourceState == null)
            return;

        _externalSourceState.IsSnapshotLoading = true;
        // Only full refreshes clear the image; the error text is always reset before the request.
        if (clearSnapshotImage)
            _externalSourceState.SnapshotImage = null;
        _externalSourceState.SnapshotErrorText = string.Empty;

        try
        {
            var bytes = await _sokolClient.GetScreenshotAsync(
                ConnectionSettings.Host,
                ConnectionSettings.Port,
                ConnectionSettings.Login,
                ConnectionSettings.Password,
                null);

            // Null or empty bytes produce the fallback message instead of an image.
            if (bytes == null || bytes.Length == 0)
            {
                _externalSourceState.SnapshotErrorText = "Снимок не получен.";
                return;
            }

            // Undecodable bytes make LoadSnapshotImage throw, which is handled by the catch below.
            _externalSourceState.SnapshotImage = LoadSnapshotImage(bytes);
            if (_externalSourceState.SnapshotImage == null)
                _externalSourceState.SnapshotErrorText = "Снимок не получен.";
        }
        catch (Exception ex)
        {
            // Shows the exception message, or the fallback text when the message is blank.
            _externalSourceState.SnapshotErrorText = string.IsNullOrWhiteSpace(ex.Message) ? "Снимок не получен." : ex.Message;
        }
        finally
        {
            _externalSourceState.IsSnapshotLoading = false;
        }
    }

    private async Task RefreshDetectorsAsync()
    {
        if (_externalSourceState == null)
            return;

        try
        {
            var detectors = await _sokolClient.GetDetectorsAsync(
                ConnectionSettings.Host,
                ConnectionSettings.Port,
                ConnectionSettings.Login,
                ConnectionSettings.Password);

            _externalSourceState.SetAvailableDetectors(detectors);
        }
        catch
        {
            // A failed fetch publishes an empty detector list.
            _externalSourceState.SetAvailableDetectors(Array.Empty<SokolDetectorInfo>());
        }
    }

    private void RebuildExternalDetectors()
    {
        if (_externalSourceState == null)
            return;

        // Configured names are read before the rebuild so new items can be pre-checked from the
        // saved settings.
        var configuredDetectors = ExternalSourceDetectorSelection.GetConfiguredDetectorNames(_channelInfo?.AnalyticsChannel?.ExternalSourceSettings);

        _suppressDetectorSelectionUpdate = true;
        try
        {
            // Old items are unsubscribed before clearing, so discarded items no longer call back.
            UnsubscribeFromExternalDetectors();
            ExternalDetectors.Clear();
            foreach (var detector in _externalSourceState.GetAvailableDetectorsSnapshot())
            {
                // Detectors of type "motion" are never offered as items.
                if (detector.Type == "motion")
                    continue;

                var item = ExternalSourceDetectorSelection.CreateItem(detector, configuredDetectors);
                item.PropertyChanged += ExternalDetectorOnPropertyChanged;
                ExternalDetectors.Add(item);
            }
        }
        finally
        {
            _suppressDetectorSelectionUpdate = false;
        }

        // Mapped detectors come from the checked items when any exist, otherwise from the
        // configured names, so an empty or failed fetch keeps the saved selection.
        UpdateChannelInfoDetectors(configuredDetectors);
    }

    private void UnsubscribeFromExternalDetectors()
    {
        foreach (var item in ExternalDetectors)
            item.PropertyChanged -= ExternalDetectorOnPropertyChanged;
    }

    private void ExternalDetectorOnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(ExternalSourceDetectorItemViewModel.IsChecked))
            UpdateExternalSourceSettingsFromDetectors();
    }

    private void UpdateExternalSourceSettingsFromDetectors()
    {
        if (_suppressDetectorSelectionUpdate || _channelInfo?.AnalyticsChannel == null)
            return;

        // Names are deduplicated ignoring case. For example, checked "Face" and "face" are stored
        // as one entry before being written to Modules and the mapped Detectors.
        var selectedDetectors = ExternalSourceDetectorSelection
            .GetSelectedDetectorNames(ExternalDetectors)
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToArray();

        _channelInfo.AnalyticsChannel.ExternalSourceSettings.Modules = selectedDetectors;
        UpdateChannelInfoDetectors(selectedDetectors);
        _changeSource?.Invoke();
    }

    /// <summary>
    /// Receives either configured or freshly selected names; they are used only when no items
    /// exist.
    /// </summary>
    private void UpdateChannelInfoDetectors(IReadOnlyCollection<string> configuredDetectors)
    {
        if (_channelInfo == null)
            return;

        var selectedDetectorNames = ExternalDetectors.Count > 0
            ? ExternalSourceDetectorSelection.GetSelectedDetectorNames(ExternalDetectors)
            : configuredDetectors ?? Array.Empty<string>();

        _channelInfo.Detectors = ExternalSourceDetectorSelection.MapToAnalyticsDetectors(selectedDetectorNames);
    }

    private string GetTrimmedHost()
        => string.IsNullOrWhiteSpace(Host) ? string.Empty : Host.Trim();

    private static BitmapImage LoadSnapshotImage(byte[] bytes)
    {
        // OnLoad decodes the whole stream during EndInit, so disposing the stream on return is
        // fine. Freeze makes the bitmap immutable and usable from other threads.
        using var stream = new MemoryStream(bytes);
        var image = new BitmapImage();
        image.BeginInit();
        image.CacheOption = BitmapCacheOption.OnLoad;
        image.StreamSource = stream;
        image.EndInit();
        image.Freeze();
        return image;
    }

    /// <summary>
    /// Example: a host is typed, discovery has run once (revision 1) and no device matched, so the
    /// result is true. Before any discovery (revision 0) or with no state (null &gt; 0 is false),
    /// the result is false.
    /// </summary>
    private bool ShouldShowUnavailableDeviceInfoMessage()
        => SelectedDiscoveredDevice == null
           && _externalSourceState?.DevicesRevision > 0
           && !string.IsNullOrWhiteSpace(ConnectionSettings.Host);

    private void OpenAdminPanel()
    {
        if (string.IsNullOrWhiteSpace(AdminPanelUrl))
            return;

        try
        {
            // UseShellExecute lets the URL open in the system's default handler; launch failures
            // are ignored.
            Process.Start(new ProcessStartInfo
            {
                FileName = AdminPanelUrl,
                UseShellExecute = true,
            });
        }
        catch
        {
        }
    }

    private void ApplyConnectionSettings(ExternalSourceConnectionSettings settings)
    {
        // Each setter runs its own side effects, so the channel source is rewritten up to four
        // times.
        Host = settings.Host;
        Port = settings.Port.ToString();
        Login = settings.Login;
        Password = settings.Password;
    }

    private static void Log(string message)
    {
        // Console output with a local timestamp in round-trip ("O") format.
        var text = $"[EditChannelExternalSourceViewModel] {DateTime.Now:O} {message}";
        Console.WriteLine(text);
    }
}

/// <summary>
/// Immutable display strings for the device info section, built by Create.
/// </summary>
internal sealed class ExternalSourceDeviceInfoSnapshot
{
    public ExternalSourceDeviceInfoSnapshot(
        bool hasSelectedDevice,
        string host,
        string name,
        string hardware,
        string location,
        string serviceAddress)
    {
        HasSelectedDevice = hasSelectedDevice;
        Host = host;
        Name = name;
        Hardware = hardware;
        Location = location;
        ServiceAddress = serviceAddress;
    }

    public bool HasSelectedDevice { get; }
    public string Host { get; }
    public string Name { get; }
    public string Hardware { get; }
    public string Location { get; }
    public string ServiceAddress { get; }

    public static ExternalSourceDeviceInfoSnapshot Create(
        OnvifDiscoveredDevice device,
        string fallbackHost,
        bool showUnavailablePlaceholder,
        string unavailableText)
    {
        // Example: with no device and the placeholder flag true, Host shows the typed host (or
        // "-"), and every other field shows the unavailable text. With a device, blank fields show
        // "-" or the unavailable text, depending on the flag; a blank device host always shows
        // "-".
        return new ExternalSourceDeviceInfoSnapshot(
            device != null,
            device != null ? FormatValue(device.Host, false, unavailableText) : FormatHost(fallbackHost),
            FormatValue(device?.Name, showUnavailablePlaceholder, unavailableText),
            FormatValue(device?.Hardware, showUnavailablePlaceholder, unavailableText),
            FormatValue(device?.Location, showUnavailablePlaceholder, unavailableText),
            FormatValue(device?.ServiceAddress, showUnavailablePlaceholder, unavailableText));
    }

    private static string FormatHost(string host)
    {
        return string.IsNullOrWhiteSpace(host) ? "-" : host;
    }

    private static string FormatValue(string value, bool useUnavailablePlaceholder, string unavailableText)
    {
        if (!string.IsNullOrWhiteSpace(value))
            return value;

        // Blank values become the placeholder when requested, otherwise "-".
        return useUnavailablePlaceholder ? unavailableText : "-";
    }
}
