/*
 * Runs the analytics-channel overview screen. It loads the active server's channels over HTTP into
 * the shared data model, builds one ChannelTile control and one ChannelTileViewModel per channel,
 * and keeps the two in step. Tile commands for edit, enable/disable, duplicate, remove and
 * selection come back into this class. It sends the request to the server, patches the model and
 * tiles locally, and in most cases rebuilds the whole panel through SetupView. The IsAction flag
 * is a busy guard shared by the 30-second refresh timer and every command that changes the server,
 * so a tick or click during another operation is dropped, not queued. A text filter hides tiles
 * whose names don't match and limits which selected tiles bulk commands and the tri-state enabled
 * indicator consider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConfigGUI.ViewModel.EditChannelModules;

namespace ConfigGUI.ViewModel;

public sealed class AnalyzeSettingsViewModel :
    Base.HttpServiceViewModel<View.AnalyzeSettings, Model.Data.DataModel>
{
    /// <summary>
    /// Captured on the constructing thread. The timer callback uses it to run SetupView on that
    /// thread, because SetupView touches WPF controls.
    /// </summary>
    private readonly System.Windows.Threading.Dispatcher _dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;

    /// <summary>
    /// Set once in Initialize from the active server data. It decides the processor type and the
    /// default analysis settings of channels created here.
    /// </summary>
    private bool _isArm;
    private bool _isMaxChannel;
    private bool _isAction;
    /// <summary>
    /// Licensed channel limit, refreshed when the server raises LicenseInfoUpdated. CheckMaxChannel
    /// compares the model's channel count against it.
    /// </summary>
    private int _maxChannelCount;
    /// <summary>
    /// Anchor for range selection. It holds the ChannelIndex (not the view position) of the last
    /// clicked tile, or -1 when there is no anchor. It is reset by deselect-all and by any filter
    /// change.
    /// </summary>
    private int _selectionCursorChannelIndex;

    /// <summary>
    /// Periodic refresh. With no synchronizing object set, System.Timers raises Elapsed on a
    /// thread-pool thread, not the UI thread.
    /// </summary>
    private readonly System.Timers.Timer _timer = new();
    private int _activeChannelsCount;
    private string _textFilter;
    /// <summary>
    /// Wrapper over the panel's children that hides non-matching tiles. SetupView replaces it on
    /// every rebuild.
    /// </summary>
    private FilteredUIElementCollection<Resources.Controls.ChannelTile> _filteredChildren;

    /// <summary>
    /// True once the model holds at least as many channels as the license allows. Only
    /// CheckMaxChannel sets it.
    /// </summary>
    public bool IsMaxChannel
    {
        get => _isMaxChannel;
        private set => RaisePropertyChanged(ref _isMaxChannel, value);
    }

    /// <summary>
    /// The OnPropertyChanged override reacts to changes of this property by clearing the range
    /// anchor and re-filtering the tiles.
    /// </summary>
    public string TextFilter
    {
        get => _textFilter;
        set => RaisePropertyChanged(ref _textFilter, value);
    }

    public System.Collections.ObjectModel.ObservableCollection<ChannelTileViewModel> ChannelsViewModels { get; } = [];

    /// <summary>
    /// Busy flag. Each long operation sets it before its first await and clears it in finally.
    /// Every entry point returns at once while it is true.
    /// </summary>
    public bool IsAction
    {
        get => _isAction;
        set => RaisePropertyChanged(ref _isAction, value);
    }
    
    /// <summary>
    /// Tri-state summary of the selected tiles that pass the filter, grouped by IsEnabled. All
    /// enabled gives true, all disabled gives false. A mix, or no selected visible tile, gives null
    /// because the group count is then 2 or 0.
    /// </summary>
    public bool? AllSelectedChannelsEnabled
    {
        get
        {
            var allSelectedGroups = ChannelsViewModels
                .Where(x => x.IsSelected && IsViewModelPassesThroughFilter(x, TextFilter))
                .GroupBy(x => x.IsEnabled)
                .ToArray();
            return allSelectedGroups.Length == 1 ? allSelectedGroups[0].Key : default(bool?);
        }
    }

    /// <summary>
    /// Number of tiles whose IsEnabled is true. It is recomputed on every collection change and on
    /// every tile IsEnabled change.
    /// </summary>
    public int ActiveChannelsCount
    {
        get => _activeChannelsCount;
        set => RaisePropertyChanged(ref _activeChannelsCount, value);
    }

    public System.Windows.Input.ICommand AddChannelCommand { get; }
    
    public System.Windows.Input.ICommand DeselectAllChannelsCommand { get; }

    public AnalyzeSettingsViewModel
    (
        TelreRex.Analytics.SDK.Http.AnalyticServiceHttp httpService
    ) : base(httpService)
    {
        // -1 means no range-selection anchor exists yet.
        _selectionCursorChannelIndex = -1;
        AddChannelCommand = new Config.GUI.Helpers.Wpf.CommandHandler(CreateChannel);
        DeselectAllChannelsCommand = new Config.GUI.Helpers.Wpf.CommandHandler(DeselectAllChannels);
        // Subscribed before any tile is added, so every tile added later gets its IsEnabled
        // listener.
        ChannelsViewModels.CollectionChanged += ChannelsViewModelsOnCollectionChanged;
    }

    /// <summary>
    /// Recounts active channels on every change, then attaches the IsEnabled listener to added
    /// tiles and detaches it from removed ones. A Reset raised by Clear carries no old items, which
    /// is why SetupView detaches the listeners itself before clearing.
    /// </summary>
    private void ChannelsViewModelsOnCollectionChanged(object sender,
        System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        UpdateActiveChannelsCount();

        if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add && e.NewItems is not null)
        {
            foreach (ChannelTileViewModel chVm in e.NewItems)
                chVm.PropertyChanged += ChannelTileViewModelOnPropertyChanged;
        }

        if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove && e.OldItems is not null)
        {
            foreach (ChannelTileViewModel chVm in e.OldItems)
                chVm.PropertyChanged -= ChannelTileViewModelOnPropertyChanged;
        }
    }

    private void ChannelTileViewModelOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
    {
        if(propertyChangedEventArgs.PropertyName == nameof(ChannelTileViewModel.IsEnabled))
            UpdateActiveChannelsCount();
    }

    private void UpdateActiveChannelsCount()
        => ActiveChannelsCount = ChannelsViewModels.Count(r => r.IsEnabled);

    /// <summary>
    /// CreateNewChannel is async void, so the filter is cleared as soon as it first awaits or
    /// returns early, not after the channel exists. An empty filter lets every tile pass when
    /// SetupView reapplies it.
    /// </summary>
    private void CreateChannel()
    {
        CreateNewChannel();
        TextFilter = string.Empty;
    }

    /// <summary>
    /// Also drops the anchor, so the next range click starts from the clicked tile alone.
    /// </summary>
    private void DeselectAllChannels()
    {
        _selectionCursorChannelIndex = -1;
        foreach (var channelTileViewModel in ChannelsViewModels)
            channelTileViewModel.IsSelected = false;
    }

    protected override void OnModelInitalized()
    {
        base.OnModelInitalized();
        Initialize();
    }

    /// <summary>
    /// Runs the first load with IsAction set, so commands clicked meanwhile are ignored. The timer
    /// is wired and started only after this first load and build, so the first tick cannot overlap
    /// it.
    /// </summary>
    private async void Initialize()
    {
        Model.Data.ServerData serverData = Model.Data.ActiveServer.Data;
        // Detached again in Dispose, so the active server's event no longer references this view
        // model afterwards.
        Model.Data.ActiveServer.LicenseInfoUpdated += ActiveServerOnLicenseInfoUpdated;

        _maxChannelCount = serverData.LicenseInfo.MaxChannelsCount;
        _isArm = IsArmArchitecture(Model.Data.ActiveServer.Data);

        // The server list read only each channel's name and index; the tiles show its settings.
        IsAction = true;
        // Tiles are built only when every request succeeded. On failure the panel stays as it was
        // (empty on the first load) until a timer tick loads successfully.
        if (await LoadChannelsAsync().ConfigureAwait(true))
            SetupView();
        IsAction = false;
        // Runs even when loading failed, against whatever channel array the model then holds.
        CheckMaxChannel();

        // 30000 ms gives one refresh every 30 seconds.
        _timer.Interval = 30000;
        _timer.Enabled = true;
        _timer.Elapsed += TimerOnElapsed;
        _timer.Start();
    }
    
    /// <summary>
    /// Any exception while reading the new license is swallowed, leaving the previous limit and
    /// IsMaxChannel unchanged.
    /// </summary>
    private void ActiveServerOnLicenseInfoUpdated(object sender, EventArgs e)
    {
        try
        {
            _maxChannelCount = Model.Data.ActiveServer.Data.LicenseInfo.MaxChannelsCount;
            CheckMaxChannel();
        }
        catch (Exception)
        {
            //ignore
        }
    }

    /// <summary>
    /// Reloads all channels on every tick and rebuilds the panel, restoring the selection by
    /// channel index and the current filter.
    /// </summary>
    private async void TimerOnElapsed(object sender, System.Timers.ElapsedEventArgs elapsedEventArgs)
    {
        // A tick that arrives while another operation runs is skipped. The next tick tries again.
        if (IsAction)
            return;

        IsAction = true;

        try
        {
            if (!await LoadChannelsAsync().ConfigureAwait(true))
                return;

            // The continuation can resume off the UI thread here, so SetupView is marshalled to
            // the dispatcher captured at construction.
            if (!_dispatcher.CheckAccess())
                _dispatcher.Invoke(SetupView);
            else
                SetupView();

            // The success message is shown only when at least one tile exists after the rebuild.
            if (ChannelsViewModels.Count > 0)
                SuccessStatus = "Состояние каналов обновлено";
        }
        finally
        {
            IsAction = false;
        }
    }

    /// <summary>
    /// Reads the channel list and then each channel with the server's status into the model. False
    /// when a request failed (ConnectError tells which).
    /// </summary>
    private async System.Threading.Tasks.Task<bool> LoadChannelsAsync()
    {
        var server = Model.Data.ActiveServer;
        var serverData = server.Data;
        var serverUri = GetServerUri(serverData);

        // Failure is judged from ConnectError after each step, not from the returned data.
        var channels = await GetChannelsInfoAsync(_httpService, serverUri).ConfigureAwait(true);
        if(!string.IsNullOrWhiteSpace(ConnectError))
            return false;

        // The model's channel array is first built from the list result. The loop below fills in
        // each channel by index.
        server.CreateChannelsData(channels, _isArm);
        if(ConnectError is not null)
            return false;

        foreach (var channel in server.Data.AnalyticsChannels)
        {
            var id = channel.Index;
            // Each channel costs two requests: its full settings and the server status. Both are
            // written into the model under the channel's index.
            var channelData = await GetAnalyticsChannelAsync(serverUri, id).ConfigureAwait(true);
            var apiVersion = Utils.VersionHelper.GetVersion(serverData.ServerInfo.ApiVersion);
            var status = await GetServerStatusAsync(serverUri, apiVersion).ConfigureAwait(true);

            // A failure partway leaves the earlier channels already updated in the model, while
            // the caller skips the tile rebuild.
            if (!string.IsNullOrWhiteSpace(ConnectError))
                return false;

            server.UpdateChannelData(channelData, status, id);
        }

        return ConnectError is null;
    }

    /// <summary>
    /// Discards every tile and view model and recreates them from the model's channel array in
    /// model order, so view positions run 0, 1, 2 and so on.
    /// </summary>
    private void SetupView()
    {
        // Selection is remembered by ChannelIndex, because the tile view models are about to be
        // replaced.
        var selectedChannels = ChannelsViewModels
            .Where(x => x.IsSelected)
            .Select(x => x.ChannelIndex)
            .ToHashSet();

        // Clear raises a Reset that the collection handler does not unsubscribe from, so the old
        // tiles' listeners are removed here.
        foreach (var channelTileViewModel in ChannelsViewModels)
            channelTileViewModel.PropertyChanged -= ChannelTileViewModelOnPropertyChanged;
        
        ChannelsViewModels.Clear();
        
        View.ChannelsContainer.Children.Clear();

        if (Model.Data.ActiveServer.Data.AnalyticsChannels is null)
            throw new ArgumentNullException(
                $"{nameof(Model.Data.ActiveServer.Data.AnalyticsChannels)} == null");

        if (Model.Data.ActiveServer.Data.AnalyticsChannels is null)
            throw new ArgumentNullException(
                $"{nameof(Model.Data.ActiveServer.Data.AnalyticsChannels)} == null");

        foreach (var channel in Model.Data.ActiveServer.Data.AnalyticsChannels)
        {
            bool isSelected = selectedChannels.Contains(channel.Index);
            AddTile(channel, isSelected);
        }

        // A fresh wrapper is built over the rebuilt children, and the current filter is reapplied
        // so a refresh keeps non-matching tiles hidden.
        _filteredChildren = new FilteredUIElementCollection<Resources.Controls.ChannelTile>(View.ChannelsContainer.Children);
        FilterChannels(_filteredChildren, TextFilter);
    }

    /// <summary>
    /// GetNewTileIndex reads the child count before the control is added. The tile's view index
    /// therefore equals its position in the panel, which range selection and RemoveLocalChannel
    /// rely on.
    /// </summary>
    private void AddTile(Model.Data.AnalyticsChannel info, bool isSelected)
    {
        Resources.Controls.ChannelTile tile = new()
        {
            Margin = new System.Windows.Thickness(10, 10, 10, 10)
        };

        ChannelTileViewModel tileVm = CreateChannelTileViewModel(info, isSelected);

        ChannelsViewModels.Add(tileVm);

        tile.DataContext = tileVm;
        System.Windows.Controls.DockPanel.SetDock(tile, System.Windows.Controls.Dock.Left);
        View.ChannelsContainer.Children.Add(tile);
    }

    private ChannelTileViewModel CreateChannelTileViewModel(Model.Data.AnalyticsChannel info, bool isSelected)
    {
        // The first argument is the server's channel index. The second is the tile's position in
        // the panel.
        return new ChannelTileViewModel(info.Index, GetNewTileIndex())
        {
            ActionCommand = new Config.GUI.Helpers.Wpf.CommandWithOneParameterHandler<ChannelTileViewModel>(EditChannel),
            DuplicateChannelCommand = new Config.GUI.Helpers.Wpf.CommandWithOneParameterHandler<ChannelTileViewModel>(DuplicateChannel),
            RemoveCommand = new Config.GUI.Helpers.Wpf.CommandWithOneParameterHandler<ChannelTileViewModel>(RemoveChannel),
            EnableCommand = new Config.GUI.Helpers.Wpf.CommandWithOneParameterHandler<ChannelTileViewModel>(EnableChannels),
            DisableCommand = new Config.GUI.Helpers.Wpf.CommandWithOneParameterHandler<ChannelTileViewModel>(DisableChannels),
            SingleChannelSelectionCommand = new Config.GUI.Helpers.Wpf.CommandWithOneParameterHandler<ChannelTileViewModel>(SelectSingleChannelCommand),
            MultipleChannelSelectionCommand = new Config.GUI.Helpers.Wpf.CommandWithOneParameterHandler<ChannelTileViewModel>(SelectMultipleChannelCommand),
            IsEnabled = info.IsEnabled,
            Name = info.Name,
            IsSelected = isSelected,
            CanMultipleDuplicate = System.Version.TryParse(
                    Model.Data.ActiveServer.Data.ServerInfo.ApiVersion ?? string.Empty, out var apiVersion) &&
                TelreRex.Analytics.SDK.ServerFeatures.MultipleDuplicateChannelsActionSupported(apiVersion),
            Modules = GetModules(info),
            Options = GetOptions(info),
            Status = info.Status,
        };
    }

    /// <summary>
    /// Equals the position the next added control will take, for example 3 when three tiles are
    /// already present.
    /// </summary>
    private int GetNewTileIndex()
    {
        return View.ChannelsContainer.Children.Count;
    }

    private static System.Collections.ObjectModel.ObservableCollection<TelreRex.Analytics.SDK.AnalyticsDetectorType>
        GetModules(Model.Data.AnalyticsChannel info)
    {
        // The module list is the set of detector types configured on the channel.
        return new System.Collections.ObjectModel.ObservableCollection<TelreRex.Analytics.SDK.AnalyticsDetectorType>(
            info.Analytics.Detectors.Keys);
    }

    private static System.Collections.ObjectModel.ObservableCollection<TelreRex.Analytics.SDK.AnalyticsDetectorOption>
        GetOptions(Model.Data.AnalyticsChannel info)
    {
        // Options are added in a fixed order. The two face options appear only when the channel
        // has a FaceRecognition entry whose settings are FaceRecognizerSettings.
        var collection = new System.Collections.ObjectModel.ObservableCollection<TelreRex.Analytics.SDK.AnalyticsDetectorOption>();

        if (info.Analytics.Analyse.DynamicMode)
            collection.Add(TelreRex.Analytics.SDK.AnalyticsDetectorOption.DynamicMode);

        if (info.Analytics.Analyse.NeuroTracking)
            collection.Add(TelreRex.Analytics.SDK.AnalyticsDetectorOption.NeuroTracking);

        if(info.Analytics.Analyse.NeuroTracking3D)
            collection.Add(TelreRex.Analytics.SDK.AnalyticsDetectorOption.NeuroTracking3D);

        if (info.Analytics.Analyse.SkeletonTracking)
            collection.Add(TelreRex.Analytics.SDK.AnalyticsDetectorOption.SkeletonTracking);

        if (info.Analytics.Detectors.TryGetValue(TelreRex.Analytics.SDK.AnalyticsDetectorType.FaceRecognition, out var faceDetector) &&
            faceDetector is TelreRex.Analytics.SDK.FaceRecognizerSettings faceRecognizerSettings)
        {
            if(faceRecognizerSettings.EstimateLiveness)
                collection.Add(TelreRex.Analytics.SDK.AnalyticsDetectorOption.FaceLivenessDetection);

            if (faceRecognizerSettings.DetectMask)
                collection.Add(TelreRex.Analytics.SDK.AnalyticsDetectorOption.FaceRecognitionMaskDetection);
        }

        return collection;
    }

    private void EditChannel(ChannelTileViewModel channelViewModel)
    {
        var editChannelViewModel =
            NavigationManager.NavigateTo<View.EditChannel, EditChannelViewModel, Model.Data.DataModel>(Model,
                ViewContainer, _httpService);
        // The channel index is handed over after navigation returns the new view model.
        editChannelViewModel.Parameter = channelViewModel.ChannelIndex;
    }

    private void EnableChannels(ChannelTileViewModel channelVm)
    {
        ChangeStateChannel(channelVm, true);
    }

    private void DisableChannels(ChannelTileViewModel channelVm)
    {
        ChangeStateChannel(channelVm, false);
    }

    /// <summary>
    /// Toggles the clicked tile and makes it the anchor for the next range click.
    /// AllSelectedChannelsEnabled is re-announced because its inputs changed.
    /// </summary>
    private void SelectSingleChannelCommand(ChannelTileViewModel targetChannel)
    {
        targetChannel.IsSelected = !targetChannel.IsSelected;
        _selectionCursorChannelIndex = targetChannel.ChannelIndex;
        OnPropertyChanged(nameof(AllSelectedChannelsEnabled));
    }
    
    /// <summary>
    /// Without a valid anchor (-1, or a channel that no longer has a tile), it only selects the
    /// target and makes it the anchor.
    /// </summary>
    private void SelectMultipleChannelCommand(ChannelTileViewModel targetChannel)
    {
        var selectedChannel = ChannelsViewModels.FirstOrDefault(x => _selectionCursorChannelIndex == x.ChannelIndex);
        if (selectedChannel is null)
        {
            targetChannel.IsSelected = true;
            _selectionCursorChannelIndex = targetChannel.ChannelIndex;
            OnPropertyChanged(nameof(AllSelectedChannelsEnabled));
            return;
        }

        // The range is by panel position, not channel index. For example, an anchor at position 5
        // and a click at position 2 select positions 2 through 5 that pass the filter. Tiles
        // already selected outside the range stay selected.
        int minIndex = Math.Min(targetChannel.ChannelViewIndex, selectedChannel.ChannelViewIndex);
        int maxIndex = Math.Max(targetChannel.ChannelViewIndex, selectedChannel.ChannelViewIndex);

        var fileredChannels = ChannelsViewModels
            .Where(x => x.ChannelViewIndex >= minIndex && x.ChannelViewIndex <= maxIndex)
            .Where(x => IsViewModelPassesThroughFilter(x, TextFilter));
        
        foreach (var channelViewModel in fileredChannels)
            channelViewModel.IsSelected = true;

        _selectionCursorChannelIndex = targetChannel.ChannelIndex;
        OnPropertyChanged(nameof(AllSelectedChannelsEnabled));
    }

    /// <summary>
    /// Enables or disables the clicked tile, or every visible selected tile when the clicked one is
    /// selected. The model and tiles are changed only for requests the server accepted.
    /// </summary>
    private async void ChangeStateChannel(ChannelTileViewModel targetChannelViewModel, bool isEnabled)
    {
        if (IsAction)
            return;

        IsAction = true;

        try
        {
            IsConnect = true;

            var serverData = Model.Data.ActiveServer.Data;
            ChannelTileViewModel[] selectedChannelViewModels = GetSelectedChannel(targetChannelViewModel);
            var serviceUri = GetServerUri(serverData);
            // Servers whose parsed API version supports multi-channel actions get one batch
            // request. Others, including a missing or unparsable version, get one full-channel
            // update per tile.
            if (System.Version.TryParse(serverData.ServerInfo.ApiVersion ?? string.Empty, out var apiVersion) &&
                TelreRex.Analytics.SDK.ServerFeatures.MultipleChannelsActionSupported(apiVersion))
            {
                var selectedChannelIds = selectedChannelViewModels.Select(x => x.ChannelIndex).ToArray();
                var saveResult = await ChangeStateMultipleAnalyticsChannelAsync(serviceUri, selectedChannelIds, isEnabled);

                // A failure leaves every tile unchanged. ConnectError gets a generic message only
                // when the request didn't set one already.
                if (saveResult)
                {
                    foreach (var channelViewModel in selectedChannelViewModels)
                        UpdateLocalChannelState(channelViewModel, isEnabled);

                    var selectedName = selectedChannelViewModels.Length > 1 ? "выбранных каналов" : "канала";
                    SuccessStatus = $"Активность {selectedName} изменена";
                }
                else if(string.IsNullOrWhiteSpace(ConnectError))
                    ConnectError = "Ошибка обработки данных на сервере при сохранении общих настроек";
            }
            else
            {
                foreach (var channelViewModel in selectedChannelViewModels)
                {
                    // A tile without a matching model channel records an error, and the loop still
                    // continues with the remaining tiles.
                    var channel = serverData.AnalyticsChannels.FirstOrDefault(x => x.Index == channelViewModel.ChannelIndex);
                    if (channel is null)
                    {
                        ConnectError = "Канала не существует";
                        continue;
                    }

                    // The request carries the channel's full settings rebuilt from the model, with
                    // only IsEnabled changed.
                    var sdkChannel = channel.ConstructSdkChannel();
                    sdkChannel.IsEnabled = isEnabled;

                    var saveResult = await UpdateAnalyticsChannelAsync(serviceUri, channelViewModel.ChannelIndex, sdkChannel);

                    if (saveResult)
                    {
                        UpdateLocalChannelState(channelViewModel, isEnabled);
                        SuccessStatus = "Активность канала изменена";
                    }
                    else if(string.IsNullOrWhiteSpace(ConnectError))
                        ConnectError = "Ошибка обработки данных на сервере при сохранении общих настроек";
                }
            }
        }
        finally
        {
            IsConnect = false;
            IsAction = false;
            // Re-announced even on failure, since in the per-channel path some tiles may already
            // have changed.
            OnPropertyChanged(nameof(AllSelectedChannelsEnabled));
        }
    }

    /// <summary>
    /// Mirrors an accepted state change locally. The model channel and tile get the new flag, which
    /// also triggers the active-count listener, and the model entry is rewritten from the rebuilt
    /// SDK channel with a null status until the next refresh reads it.
    /// </summary>
    private void UpdateLocalChannelState(ChannelTileViewModel channelViewModel, bool isEnabled)
    {
        Model.Data.AnalyticsChannel channel = Model.Data.ActiveServer.Data.AnalyticsChannels.First(c => c.Index == channelViewModel.ChannelIndex);
        channel.IsEnabled = isEnabled;
        channelViewModel.IsEnabled = channel.IsEnabled;
        channelViewModel.Status = null;
        TelreRex.Analytics.SDK.Channel sdkChannel = channel.ConstructSdkChannel();
        Model.Data.ActiveServer.UpdateChannelData(sdkChannel, null, channelViewModel.ChannelIndex);
    }

    /// <summary>
    /// Duplicates the clicked tile, or the visible selected tiles when the clicked one is selected.
    /// The batch path copies all of them; the per-channel path copies only the first.
    /// </summary>
    private async void DuplicateChannel(ChannelTileViewModel targetChannelViewModel)
    {
        if (IsAction)
            return;

        IsAction = true;

        try
        {
            IsConnect = true;
            ConnectError = null;
            SuccessStatus = null;

            var serverData = Model.Data.ActiveServer.Data;
            ChannelTileViewModel[] selectedChannelViewModels = GetSelectedChannel(targetChannelViewModel);
            var serviceUri = GetServerUri(serverData);

            if (System.Version.TryParse(serverData.ServerInfo.ApiVersion ?? string.Empty, out var apiVersion) &&
                TelreRex.Analytics.SDK.ServerFeatures.MultipleDuplicateChannelsActionSupported(apiVersion))
            {
                var selectedChannelIds = selectedChannelViewModels.Select(x => x.ChannelIndex).ToArray();
                var saveResult = await DuplicateAnalyticsChannelAsync(serviceUri, selectedChannelIds);
                // The batch response lists the indices of the new channels. A null or empty list
                // counts as failure.
                if (saveResult is { Count: > 0 })
                {
                    foreach (var channelIndex in saveResult)
                    {
                        // Each new channel is fetched and appended to the end of the model's
                        // array. The panel is rebuilt once after all of them.
                        var channel = await GetAnalyticsChannelAsync(serviceUri, channelIndex, default);
                        AddAnalyticsChannelToServerData(channel);
                    }

                    SetupView();

                    SuccessStatus = "Каналы успешно дублированы";
                }
                else if(string.IsNullOrWhiteSpace(ConnectError))
                    ConnectError = "Ошибка обработки данных на сервере при сохранении общих настроек";
            }
            else
            {
                ChannelTileViewModel? firstChannelViewModel = selectedChannelViewModels.FirstOrDefault();
                if (firstChannelViewModel is null)
                    return;

                // Copying needs a free license for every detector on the source tile. If any is
                // exhausted, the dialog names them and nothing is created.
                var notAvailableDetectors = GetNotAvailableDetectors(firstChannelViewModel.Modules);
                if (notAvailableDetectors.Count > 0)
                {
                    await ShowMaxModulesDialogAsync(notAvailableDetectors).ConfigureAwait(true);
                    return;
                }

                var originalSdkChannel =
                    await GetAnalyticsChannelAsync(serviceUri, firstChannelViewModel.ChannelIndex).ConfigureAwait(true);

                // Same naming as CreateNewChannel. For example, a last index of 6 gives lastIndex
                // 7 and the number 8 in the name.
                int lastIndex = serverData.AnalyticsChannels.Length == 0
                    ? 0
                    : serverData.AnalyticsChannels[^1].Index + 1;

                var chName = $"Канал {lastIndex + 1}";

                // The copy is built from the original as fetched from the server, under the new
                // name.
                var copySdkChannel = new TelreRex.Analytics.SDK.Channel(chName.Trim(), originalSdkChannel);

                await CreateAnalyticsChannelAsync(serviceUri, copySdkChannel).ConfigureAwait(true);
                if (!string.IsNullOrWhiteSpace(ConnectError))
                    return;

                AddAnalyticsChannelToServerData(copySdkChannel);

                SuccessStatus = "Канал успешно создан";

                CheckMaxChannel();

                if (IsMaxChannel)
                    await ShowMaxChannelDialogAsync().ConfigureAwait(true);

                SetupView();
            }
        }
        catch (TelreRex.Analytics.SDK.Http.ReportLicenseMissException ex)
        {
            ConnectError = ex.Message;
        }
        finally
        {
            IsConnect = false;
            IsAction = false;
        }
    }

    /// <summary>
    /// Asks for confirmation, deletes on the server, then removes the tiles and model entries for
    /// accepted deletions, and finally rebuilds the panel.
    /// </summary>
    private async void RemoveChannel(ChannelTileViewModel targetChannelViewModel)
    {
        if (IsAction)
            return;

        IsAction = true;

        try
        {
            // The wording follows whether the clicked tile is selected. That same test makes
            // GetSelectedChannel return either all visible selected tiles or just this one.
            var selectedName = targetChannelViewModel.IsSelected ? "выбранные каналы" : "канал";
            var yesNoSimpleModalDialog = new Resources.Dialog.YesNoSimpleModalDialog()
            {
                Title = "ПОДТВЕРЖДЕНИE УДАЛЕНИЯ",
                MainText =
                    $"Вы действительно хотите удалить {selectedName} аналитики?",
            };
            var result = await Helpers.Wpf.MaterialDesignDialogHelper.ShowDialog<bool>(yesNoSimpleModalDialog);
            // Declining stops here; the finally block still clears IsAction.
            if (!result)
                return;

            IsConnect = true;
            ConnectError = null;
            SuccessStatus = null;

            var serverData = Model.Data.ActiveServer.Data;
            ChannelTileViewModel[] selectedChannelViewModels = GetSelectedChannel(targetChannelViewModel);
            var serviceUri = GetServerUri(serverData);
            if (Utils.VersionHelper.IsSupport(serverData, TelreRex.Analytics.SDK.ServerFeatures.MultipleChannelsActionSupported))
            {
                var selectedChannelIds = selectedChannelViewModels.Select(x => x.ChannelIndex).ToArray();
                var deleteResult = await DeleteMultipleAnalyticsChannelAsync(serviceUri, selectedChannelIds);
                if (deleteResult)
                {
                    // Tiles are removed one at a time. RemoveLocalChannel keeps view positions
                    // contiguous after each removal, so the next RemoveAt hits the right child.
                    foreach (var selectedChannel in selectedChannelViewModels)
                        RemoveLocalChannel(selectedChannel);

                    SuccessStatus = selectedChannelViewModels.Length > 1
                        ? "Выбранные каналы успешно удалены"
                        : "Канал успешно удален";
                }
                else if(string.IsNullOrWhiteSpace(ConnectError))
                    ConnectError = "Ошибка обработки данных на сервере при сохранении общих настроек";
            }
            else
            {
                foreach (var channelViewModel in selectedChannelViewModels)
                {
                    var deleteResult = await DeleteAnalyticsChannelAsync(serviceUri, channelViewModel.ChannelIndex);
                    if (deleteResult)
                    {
                        RemoveLocalChannel(channelViewModel);
                        SuccessStatus = "Канал успешно удален";
                    }
                    else if(string.IsNullOrWhiteSpace(ConnectError))
                        ConnectError = "Ошибка обработки данных на сервере при сохранении общих настроек";
                }
            }

            CheckMaxChannel();

            if (IsMaxChannel)
                await ShowMaxChannelDialogAsync().ConfigureAwait(true);

            // The full rebuild afterwards recreates the tiles from the model in any case.
            SetupView();
        }
        finally
        {
            IsConnect = false;
            IsAction = false;
        }
    }

    /// <summary>
    /// Removes one tile from the panel, the tile collection and the model's channel array.
    /// </summary>
    private void RemoveLocalChannel(ChannelTileViewModel channelViewModel)
    {
        var channelViewIndex = channelViewModel.ChannelViewIndex;
        var channelIndex = channelViewModel.ChannelIndex;

        // Relies on ChannelViewIndex matching the child position. For example, removing position 1
        // of four tiles shifts the tiles at 2 and 3 down to 1 and 2.
        View.ChannelsContainer.Children.RemoveAt(channelViewIndex);
        ChannelsViewModels.Remove(channelViewModel);

        foreach (var ch in ChannelsViewModels.Where(ch => ch.ChannelViewIndex > channelViewIndex))
            ch.ChannelViewIndex -= 1;

        var channel = Model.Data.ActiveServer.Data.AnalyticsChannels.First(ch =>
            ch.Index == channelIndex);

        // The model array is replaced by a copy without that channel.
        Model.Data.ActiveServer.Data.AnalyticsChannels = Model.Data.ActiveServer.Data.AnalyticsChannels
            .Where(ch =>
                !Equals(ch, channel))
            .ToArray();
    }

    /// <summary>
    /// Creates a default channel on the server and appends it to the model without reloading.
    /// </summary>
    private async void CreateNewChannel()
    {
        if (IsAction)
            return;

        IsAction = true;

        try
        {
            IsConnect = true;
            ConnectError = null;
            SuccessStatus = null;

            var serverData = Model.Data.ActiveServer.Data;
            var serviceUri = GetServerUri(serverData);

            // For example, a last channel with index 2 gives lastIndex 3 and the number 4 in the
            // name. An empty array gives 0 and 1.
            int lastIndex = serverData.AnalyticsChannels.Length > 0
                ? serverData.AnalyticsChannels.Last().Index + 1
                : 0;

            var chName = $"Канал {lastIndex + 1}";

            TelreRex.Analytics.SDK.Channel sdkChannel =
                new(chName.Trim())
                {
                    ProcessorType = _isArm
                        ? TelreRex.Analytics.SDK.ProcessorSourceType.Rockchip
                        : TelreRex.Analytics.SDK.ProcessorSourceType.None,
                };

            // ARM servers get defaults that lean on hardware decoding and a fixed analysis rate of
            // 14 frames per second.
            if (_isArm)
            {
                sdkChannel.Analytics.Analyse.NeuroTracking = true;
                sdkChannel.Analytics.Analyse.FrameRate = TelreRex.Analytics.SDK.AnalysisFrameRate.UseFps;
                sdkChannel.Analytics.Analyse.FrameNumber = 14;
            }

            // Success is judged only by ConnectError staying blank after the request.
            await CreateAnalyticsChannelAsync(serviceUri, sdkChannel).ConfigureAwait(true);
            if (!string.IsNullOrWhiteSpace(ConnectError))
                return;

            AddAnalyticsChannelToServerData(sdkChannel);

            SuccessStatus = "Канал успешно создан";

            CheckMaxChannel();

            // The limit dialog appears after the channel that reached the limit has been created.
            if (IsMaxChannel)
                await ShowMaxChannelDialogAsync().ConfigureAwait(true);

            SetupView();
        }
        finally
        {
            IsConnect = false;
            IsAction = false;
        }
    }

    /// <summary>
    /// For example, a limit of 4 and four channels gives true. A limit of 0 makes it true for any
    /// count.
    /// </summary>
    private void CheckMaxChannel()
    {
        Model.Data.ServerData serverData = Model.Data.ActiveServer.Data;
        IsMaxChannel = serverData.AnalyticsChannels.Length >= _maxChannelCount;
    }

    /// <summary>
    /// A detector is unavailable when its licensed count minus the number of model channels already
    /// using it is 0 or less. For example, 3 licenses and 3 channels using it leave 0. A detector
    /// missing from the license counts as 0 licenses.
    /// </summary>
    private IReadOnlyList<TelreRex.Analytics.SDK.AnalyticsDetectorType> GetNotAvailableDetectors(
        IList<TelreRex.Analytics.SDK.AnalyticsDetectorType> detectors)
    {
        List<TelreRex.Analytics.SDK.AnalyticsDetectorType> notAvailableDetectors = [];

        Model.Data.ServerData serverData = Model.Data.ActiveServer.Data;

        foreach (var detector in detectors)
        {
            var maxCount = serverData.LicenseInfo.AvailableDetectors.TryGetValue(detector, out var n) ? n : 0;
            var currentCount =
                serverData.AnalyticsChannels.Select(ch => ch.Analytics.Detectors)
                    .Count(x => x.ContainsKey(detector));

            var availableCount = maxCount - currentCount;
            if (availableCount > 0)
                continue;

            notAvailableDetectors.Add(detector);
        }

        return notAvailableDetectors.AsReadOnly();
    }

    /// <summary>
    /// Appends an SDK channel to the model's array under the next local index: the last element's
    /// index plus one, or 0 when empty. For example, indices 0, 1 and 4 give 5.
    /// </summary>
    private void AddAnalyticsChannelToServerData(TelreRex.Analytics.SDK.Channel channel)
    {
        Model.Data.ServerData serverData = Model.Data.ActiveServer.Data;

        Model.Data.AnalyticsChannel[] tempChannels = serverData.AnalyticsChannels;

        var newChannelIndex = tempChannels.Length == 0 ? 0 : tempChannels[^1].Index + 1;

        Array.Resize(ref tempChannels, tempChannels.Length + 1);
        int ch = tempChannels.Length;

        Model.Data.AnalyticsChannel newChannel = new()
        {
            Index = newChannelIndex,
            Name = channel.Name,
            IsEnabled = channel.IsEnabled,

            Analytics = new Model.Data.AnalyticsSettings(channel.Analytics),
            ChannelAutomationSettings = new Model.Data.ChannelAutomationSettings(channel.Automation),
            PostProcessingSettings = new Model.Data.PostProcessingSettings(channel.PostProcessing),
            ReactionOnPinState = new Model.Data.ReactionOnPinStateSettings(channel.ReactionOnPinState),

            Source = channel.Uri,

            ProcessorType = _isArm
                ? TelreRex.Analytics.SDK.ProcessorSourceType.Rockchip
                : TelreRex.Analytics.SDK.ProcessorSourceType.None,
        };

        newChannel.CreateChannelOriginal();

        // Slot ch - 1 is the last element of the grown array. Assigning the array back publishes
        // it to the model.
        tempChannels[ch - 1] = newChannel;
        serverData.AnalyticsChannels = tempChannels;
    }

    private static async System.Threading.Tasks.Task ShowMaxChannelDialogAsync()
    {
        Resources.Dialog.InfoDialog infoDialog = new ()
        {
            Title = "МАКСИМАЛЬНОЕ ЧИСЛО КАНАЛОВ",
            MainText = "Задано максимальное число каналов на сервере.",
        };
        await Helpers.Wpf.MaterialDesignDialogHelper.ShowDialog(infoDialog);
    }

    /// <summary>
    /// Lists each exhausted detector by its description in quotes, separated by commas.
    /// </summary>
    private static async System.Threading.Tasks.Task ShowMaxModulesDialogAsync(
        IReadOnlyList<TelreRex.Analytics.SDK.AnalyticsDetectorType> detectors)
    {
        Resources.Dialog.InfoDialog infoDialog = new()
        {
            Title = "МАКСИМАЛЬНОЕ ЧИСЛО ЛИЦЕНЗИЙ",
            MainText = $"Использовано максимальное число лицензий на модули {string.Join(", ",
                        detectors.Select(x => $"\"{TelreRex.Analytics.SDK.EnumHelper.AnalyticsDetectorTypeDescription(x)}\""))}",
        };

        await Helpers.Wpf.MaterialDesignDialogHelper.ShowDialog(infoDialog);
    }

    /// <summary>
    /// A selected target expands to every selected tile that passes the filter. An unselected
    /// target counts alone. Null gives an empty array.
    /// </summary>
    private ChannelTileViewModel[] GetSelectedChannel(ChannelTileViewModel? targetChannel)
    {
        if (targetChannel is null)
            return [];

        if (targetChannel.IsSelected)
        {
            return ChannelsViewModels
                .Where(x => x.IsSelected)
                .Where(x => IsViewModelPassesThroughFilter(x, TextFilter))
                .ToArray();
        }

        // The lookup is by ChannelIndex, so a tile object from before a rebuild maps to its
        // current replacement. A channel with no tile gives an empty array.
        var selectedItem = ChannelsViewModels.FirstOrDefault(x => x.ChannelIndex == targetChannel.ChannelIndex);
        return selectedItem is not null ? [selectedItem] : [];
    }

    /// <summary>
    /// After the base notification, a TextFilter change clears the range anchor and reapplies the
    /// filter to the panel.
    /// </summary>
    protected override void OnPropertyChanged(string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);

        if (propertyName != nameof(TextFilter))
            return;

        _selectionCursorChannelIndex = -1;

        FilterChannels(_filteredChildren, TextFilter);
    }

    /// <summary>
    /// A null text leaves visibility as it is. An empty text shows every tile, because every name
    /// contains the empty string. Children that are not channel tiles are never hidden.
    /// </summary>
    private static void FilterChannels(FilteredUIElementCollection<Resources.Controls.ChannelTile> collection, [JetBrains.Annotations.CanBeNull] string? text)
    {
        if (text is null)
            return;

        collection.Hide(element =>
        {
            if (element is not null && element.DataContext is ChannelTileViewModel viewModel)
                return !IsViewModelPassesThroughFilter(viewModel, text);

            return false;
        });
    }

    private static bool IsViewModelPassesThroughFilter(ChannelTileViewModel viewModel, string? text)
    {
        // Case-insensitive substring match in the current culture. For example, the text "cam"
        // passes a tile named "Camera 1", and a null text passes every tile.
        return text is null || viewModel.Name.Contains(text, StringComparison.CurrentCultureIgnoreCase);
    }

    /// <summary>
    /// The timer handler is detached before stopping, so no later tick reloads into a disposed view
    /// model. The collection and license handlers are removed as well.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();

        _timer.Elapsed -= TimerOnElapsed;
        _timer.Stop();
        _timer.Dispose();

        ChannelsViewModels.CollectionChanged -= ChannelsViewModelsOnCollectionChanged;
        Model.Data.ActiveServer.LicenseInfoUpdated -= ActiveServerOnLicenseInfoUpdated;
    }

    /// <summary>
    /// Returns to the main configuration view with the same model, container and HTTP service.
    /// </summary>
    protected override void Back()
    {
        base.Back();
        NavigationManager.NavigateTo<View.ConfigMain, ConfigMainViewModel, Model.Data.DataModel>(Model,
            ViewContainer, _httpService);
    }
}
