/*
 * Keeps the detector selection of a channel's external source up to date for the events view.
 * There are no host fields: camera connection settings come from the realtime controller passed in
 * Parameter and are used for every detector request. OnParameterInitialized wires the shared
 * ExternalSourceState and starts a loop that fetches detectors at once and then every 10 seconds.
 * When the state reports a new AvailableDetectorsRevision, the checkable items are rebuilt, and
 * checking them writes module names and mapped detectors to the channel. Dispose detaches
 * handlers, stops the loop and then disposes the client.
 */
using ConfigGUI.Services;
using ConfigGUI.View.EditChannelModules.ChannelSource;
using ConfigGUI.ViewModel.Base;
using TelreRex.Analytics.Core;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ConfigGUI.Model.Data;
using ConfigGUI.Model.Video;
using TelreRex.Analytics.SDK.Http;

namespace ConfigGUI.ViewModel.EditChannelModules.EditChannelModules;

internal class EditExternalSourceEventsViewModel: HttpServiceViewModel<EditExternalSourceEventsView, DataModel>
{
    private ChannelInfo _channelInfo;
    private readonly ObservableCollection<ExternalSourceDetectorItemViewModel> _externalDetectors = new();
    /// <summary>
    /// Set during rebuilds, so IsChecked changes raised while items are recreated do not overwrite
    /// the saved module list.
    /// </summary>
    private bool _suppressDetectorSelectionUpdate;
    private readonly SokolScreenshotClient _sokolClient = new();
    private static readonly TimeSpan AutoRefreshInterval = TimeSpan.FromSeconds(10);
    private ExternalSourceState _externalSourceState;
    /// <summary>
    /// Read once in OnParameterInitialized and reused by every detector request.
    /// </summary>
    CameraConnectionSettings cameraConnectionSettings;
    private bool _isDisposed;
    private CancellationTokenSource _autoRefreshCts;
    private Task _autoRefreshTask = Task.CompletedTask;
    private bool _isRefreshInProgress;

    public EditExternalSourceEventsViewModel(AnalyticServiceHttp httpService) : base(httpService)
    {
    }
    protected override void OnParameterInitialized()
    {
        base.OnParameterInitialized();
        // Parameter must be a (ChannelInfo, IVideoControllerManager) tuple whose realtime
        // controller is a TelreRexRealtimeController; otherwise the casts throw.
        var parameter = ((ChannelInfo channelInfo, IVideoControllerManager cameraControllerManager))Parameter;

        _channelInfo = parameter.channelInfo;
        var cameraControllerManager = parameter.cameraControllerManager;
        var cameraController = (TelreRexRealtimeController)cameraControllerManager.VideoRealtimeController;
        cameraConnectionSettings = cameraController.GetCameraSetting();
        _externalSourceState = _channelInfo.ExternalSourceState;
        if(_externalSourceState != null)
            _externalSourceState.PropertyChanged += ExternalSourceStateOnPropertyChanged;
        // The loop is started before the first rebuild; the rebuild shows whatever detectors the
        // state already holds.
        StartAutoRefresh();
        RebuildExternalDetectors();
    }
    public override async void Dispose()
    {
        if (_isDisposed)
            return;

        _isDisposed = true;
        if (_externalSourceState != null)
            _externalSourceState.PropertyChanged -= ExternalSourceStateOnPropertyChanged;

        // Handlers are detached before the await, and the client is disposed only after the loop
        // has stopped or the wait has timed out.
        UnsubscribeFromExternalDetectors();
        await StopAutoRefreshAsync();
        _sokolClient.Dispose();
        base.Dispose();
    }
    private void StartAutoRefresh()
    {
        if(_autoRefreshCts != null)
            return;

        _autoRefreshCts = new CancellationTokenSource();
        _autoRefreshTask = RunAutoRefreshLoopAsync(_autoRefreshCts.Token);
    }
    private async Task StopAutoRefreshAsync()
    {
        if(_autoRefreshCts == null)
            return;

        // Cancels, then waits at most 2 seconds for the loop, ignoring timeout and cancellation.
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
            using var timer = new PeriodicTimer(AutoRefreshInterval);
            // Fetches immediately, before waiting for the first 10-second tick.
            await RefreshLiveDataAsync();
            while (await timer.WaitForNextTickAsync(cancellationToken))
            {
                await RefreshLiveDataAsync();
            }
        }
        catch (OperationCanceledException)
        {
        }
    }
    private async Task RefreshLiveDataAsync()
    {
        await RefreshDataAsync();
    }

    public bool IsRefreshInProgress
    {
        get => _isRefreshInProgress;
        private set => RaisePropertyChanged(ref _isRefreshInProgress, value);
    }
    private async Task RefreshDataAsync()
    {
        // Overlapping refreshes are dropped rather than queued; the flag is cleared in finally.
        if (IsRefreshInProgress || _externalSourceState == null)
            return;

        IsRefreshInProgress = true;
        try
        {
            await RefreshDetectorsAsync();
        }
        finally
        {
            IsRefreshInProgress = false;
        }
    }
    private void ExternalSourceStateOnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            // Only detector revisions matter here; other state changes are ignored.
            case nameof(ExternalSourceState.AvailableDetectorsRevision):
                RebuildExternalDetectors();
                break;
        }
    }
    private async Task RefreshDetectorsAsync()
    {
        if (_externalSourceState == null)
            return;

        try
        {
            // Uses the camera settings captured at initialization; any failure publishes an empty
            // list.
            var detectors = await _sokolClient.GetDetectors(cameraConnectionSettings);
            _externalSourceState.SetAvailableDetectors(detectors);
        }
        catch
        {
            _externalSourceState.SetAvailableDetectors(Array.Empty<SokolDetectorInfo>());
        }
    }

    private void RebuildExternalDetectors()
    {
        if (_externalSourceState == null)
            return;

        var configuredDetectors = ExternalSourceDetectorSelection.GetConfiguredDetectorNames(_channelInfo?.AnalyticsChannel?.ExternalSourceSettings);

        _suppressDetectorSelectionUpdate = true;
        try
        {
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

        // Falls back to configured names when no items exist, so an empty fetch keeps the saved
        // selection.
        UpdateChannelInfoDetectors(configuredDetectors);
    }

    private void UnsubscribeFromExternalDetectors()
    {
        foreach (var item in ExternalDetectors)
            item.PropertyChanged -= ExternalDetectorOnPropertyChanged;
    }

    private void ExternalDetectorOnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if(e.PropertyName == nameof(ExternalSourceDetectorItemViewModel.IsChecked))
            UpdateExternalSourceSettingsFromDetectors();
    }
    private void UpdateExternalSourceSettingsFromDetectors()
    {
        if (_suppressDetectorSelectionUpdate || _channelInfo?.AnalyticsChannel == null)
            return;

        // Names are deduplicated ignoring case before being stored in Modules and mapped into the
        // channel's Detectors; no change callback is invoked.
        var selectedDetectors = ExternalSourceDetectorSelection
            .GetSelectedDetectorNames(ExternalDetectors)
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToArray();

        _channelInfo.AnalyticsChannel.ExternalSourceSettings.Modules = selectedDetectors;
        UpdateChannelInfoDetectors(selectedDetectors);
    }

    private void UpdateChannelInfoDetectors(System.Collections.Generic.IReadOnlyCollection<string> configuredDetectors)
    {
        if (_channelInfo == null)
            return;

        // Checked item names win when any items exist; otherwise the passed names are used, and
        // null becomes empty.
        var selectedDetectorNames = ExternalDetectors.Count > 0
            ? ExternalSourceDetectorSelection.GetSelectedDetectorNames(ExternalDetectors)
            : configuredDetectors ?? Array.Empty<string>();

        _channelInfo.Detectors = ExternalSourceDetectorSelection.MapToAnalyticsDetectors(selectedDetectorNames);
    }
    public ObservableCollection<ExternalSourceDetectorItemViewModel> ExternalDetectors
        => _externalDetectors;
}
