/*
 * Shows one child view model in the owner's source container and swaps it whenever the channel's
 * source scheme changes. Initialize derives the scheme from the channel and builds the first child
 * with the configured source kept. Later scheme changes go through HandleSourceSchemeChanged,
 * which removes the old child, overwrites the channel's Source with the scheme's default and
 * builds a new child through the factory. Each child receives its context as the boxed tuple built
 * by EditChannelSourceChildParameters. Dispose removes the current child.
 */
using ConfigGUI.Model.Video;
using ConfigGUI.Services;
using ConfigGUI.View.EditChannelModules.ChannelSource;
using ConfigGUI.ViewModel.Base;
using ConfigGUI.ViewModel.EditChannelModules.EditChannelModules;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;

namespace ConfigGUI.ViewModel.EditChannelModules;

internal sealed class EditChannelSourceViewHost
{
    private readonly EditChannelSourceViewModel _owner;
    private readonly AnalyticServiceHttp _httpService;
    private readonly ISaveSettingsProvider _saveSettingsProvider;
    private readonly Action _changeSource;
    private readonly Action<bool> _selectedChannelChanged;
    private readonly Action<bool> _changeDebugMode;
    private readonly IVideoControllerManager _videoController;
    private readonly IVisualConnector _visualConnector;
    private readonly IDebugModeController _debugModeController;
    private readonly ServerConnectManager _serverConnectManager;
    private readonly Action<bool> _setTestingEnabled;
    private readonly string _sourceNotConfiguredMessage;

    /// <summary>
    /// True only while Initialize assigns the owner's SourceSchemeType. It makes
    /// HandleSourceSchemeChanged return early, so that assignment cannot rebuild the view or
    /// overwrite the configured Source.
    /// </summary>
    private bool _isSourceSchemeInitialization;

    public EditChannelSourceViewHost(
        EditChannelSourceViewModel owner,
        AnalyticServiceHttp httpService,
        ISaveSettingsProvider saveSettingsProvider,
        Action changeSource,
        Action<bool> selectedChannelChanged,
        Action<bool> changeDebugMode,
        IVideoControllerManager videoController,
        IVisualConnector visualConnector,
        IDebugModeController debugModeController,
        ServerConnectManager serverConnectManager,
        Action<bool> setTestingEnabled,
        string sourceNotConfiguredMessage)
    {
        _owner = owner;
        _httpService = httpService;
        _saveSettingsProvider = saveSettingsProvider;
        _changeSource = changeSource;
        _selectedChannelChanged = selectedChannelChanged;
        _changeDebugMode = changeDebugMode;
        _videoController = videoController;
        _visualConnector = visualConnector;
        _debugModeController = debugModeController;
        _serverConnectManager = serverConnectManager;
        _setTestingEnabled = setTestingEnabled;
        _sourceNotConfiguredMessage = sourceNotConfiguredMessage;
    }

    /// <summary>
    /// The child currently added to the owner's ChildViewModels. It is null before the first build
    /// and after a removal.
    /// </summary>
    public ViewModelBase CurrentViewModel
    {
        get;
        private set;
    }

    public void Initialize()
    {
        // A blank Source only sets the not-configured status. Initialization still continues and
        // builds a view for whatever scheme the channel reports.
        if (string.IsNullOrWhiteSpace(_owner.ChannelInfo.AnalyticsChannel.Source))
        {
            _visualConnector.ChangeStatus(ConnectionStatusType.SourceNotSetup, _sourceNotConfiguredMessage);
        }

        // The flag is raised and lowered around the assignment, so any HandleSourceSchemeChanged
        // call it triggers is ignored. The view is then built exactly once below.
        _isSourceSchemeInitialization = true;
        _owner.SourceSchemeType = _owner.ChannelInfo.AnalyticsChannel.GetSourceSchemeType();
        _isSourceSchemeInitialization = false;

        // Keeps the channel's stored Source, so opening an existing channel does not replace it
        // with the scheme default.
        ReplaceSourceView(_owner.SourceSchemeType, preserveConfiguredSource: true);
    }

    public void HandleSourceSchemeChanged()
    {
        if (_isSourceSchemeInitialization) return;

        // A user-driven change passes preserveConfiguredSource false, so the channel's Source is
        // reset to the new scheme's default string.
        ReplaceSourceView(_owner.SourceSchemeType);
    }

    public void Dispose()
    {
        RemoveCurrentSourceView();
    }

    private void ReplaceSourceView(
        SourceSchemeType sourceSchemeType,
        bool preserveConfiguredSource = false)
    {
        // The old child goes first and the channel is updated before the new child is built. The
        // new child therefore starts from a channel whose Source already matches its scheme.
        RemoveCurrentSourceView();
        PrepareChannelForSource(sourceSchemeType, preserveConfiguredSource);
        AddSourceView(sourceSchemeType);
    }

    private void RemoveCurrentSourceView()
    {
        if (CurrentViewModel != null)
        {
            // Dispose runs after removal, and the reference is cleared so a second call, for
            // example from Dispose after a swap, does not dispose it again.
            _owner.ChildViewModels.Remove(CurrentViewModel);
            CurrentViewModel.Dispose();
            CurrentViewModel = null;
        }

        // Leaves ChildViewModels empty whatever else it held. Only the tracked child is disposed.
        _owner.ChildViewModels.Clear();
    }

    private void PrepareChannelForSource(
        SourceSchemeType sourceSchemeType,
        bool preserveConfiguredSource)
    {
        // External sources are always switched to the camera's events. If there are no external settings,
        // that step is skipped.
        if (sourceSchemeType == SourceSchemeType.External)
        {
            // Without external settings there is nothing to switch, so only the Source is updated.
            if (_owner.ChannelInfo.AnalyticsChannel.ExternalSourceSettings != null)
                _owner.ChannelInfo.AnalyticsChannel.ExternalSourceSettings.EventSourceType =
                    EventSourceType.Camera;
        }

        _owner.ChannelInfo.AnalyticsChannel.Source = ResolveSource(
            _owner.ChannelInfo.AnalyticsChannel.Source,
            sourceSchemeType,
            preserveConfiguredSource);
    }

    /// <summary>
    /// With preserve true it returns currentSource unchanged, even null or blank. With preserve
    /// false it ignores currentSource and returns the string that GetSourceSchemeType gives for the
    /// scheme.
    /// </summary>
    internal static string ResolveSource(
        string? currentSource,
        SourceSchemeType sourceSchemeType,
        bool preserveConfiguredSource)
    {
        return preserveConfiguredSource ? currentSource : sourceSchemeType.GetSourceSchemeType();
    }

    private void AddSourceView(SourceSchemeType sourceSchemeType)
    {
        var sourceViewModel = EditChannelSourceViewModelFactory.Create(
            _owner,
            _httpService,
            sourceSchemeType);
        // Parameter is assigned after the factory has navigated to the view, and before the child
        // is added to ChildViewModels.
        sourceViewModel.Parameter = EditChannelSourceChildParameters.Create(
            _owner.ChannelInfo,
            _saveSettingsProvider,
            _changeSource,
            _selectedChannelChanged,
            _changeDebugMode,
            _videoController,
            _visualConnector,
            _debugModeController,
            _serverConnectManager,
            _setTestingEnabled);

        // Tracking the child here lets the next RemoveCurrentSourceView dispose it.
        CurrentViewModel = sourceViewModel;
        _owner.ChildViewModels.Add(sourceViewModel);
    }
}

/// <summary>
/// Maps a source scheme to its view and view model pair. Each pair is navigated into the owner's
/// SourceContainer with the owner's Model, the HTTP service and null.
/// </summary>
internal static class EditChannelSourceViewModelFactory
{
    public static ViewModelBase Create(
        EditChannelSourceViewModel owner,
        AnalyticServiceHttp httpService,
        SourceSchemeType sourceSchemeType)
    {
        // Images and Images3D share the images pair. Any scheme without its own arm gets the
        // realtime server pair.
        ViewModelBase sourceViewModel = sourceSchemeType switch
        {
            SourceSchemeType.File => NavigationManager.NavigateTo<
                EditChannelFileSource,
                EditChannelFileSourceViewModel,
                Model.Data.DataModel>(owner.Model, owner.View.SourceContainer, httpService, null),
            SourceSchemeType.Images => NavigationManager.NavigateTo<
                EditChannelImagesSource,
                EditChannelImagesSourceViewModel,
                Model.Data.DataModel>(owner.Model, owner.View.SourceContainer, httpService, null),
            SourceSchemeType.Images3D => NavigationManager.NavigateTo<
                EditChannelImagesSource,
                EditChannelImagesSourceViewModel,
                Model.Data.DataModel>(owner.Model, owner.View.SourceContainer, httpService, null),
            SourceSchemeType.Camera3d => NavigationManager.NavigateTo<
                EditChannelCamera3DSourceView,
                EditChannelCamera3DSourceViewModel,
                Model.Data.DataModel>(owner.Model, owner.View.SourceContainer, httpService, null),
            SourceSchemeType.Rtsp => NavigationManager.NavigateTo<
                EditChannelRtspSource,
                EditChannelRtspSourceViewModel,
                Model.Data.DataModel>(owner.Model, owner.View.SourceContainer, httpService, null),
            SourceSchemeType.External => NavigationManager.NavigateTo<
                EditChannelExternalSource,
                EditChannelExternalSourceViewModel,
                Model.Data.DataModel>(owner.Model, owner.View.SourceContainer, httpService, null),
            SourceSchemeType.Archive => NavigationManager.NavigateTo<
                EditChannelArchiveServerSource,
                EditChannelArchiveServerSourceViewModel,
                Model.Data.DataModel>(owner.Model, owner.View.SourceContainer, httpService, null),
            _ => NavigationManager.NavigateTo<
                EditChannelRealtimeServerSource,
                EditChannelRealtimeServerSourceViewModel,
                Model.Data.DataModel>(owner.Model, owner.View.SourceContainer, httpService, null),
        };

        // Scheme-specific settings are applied after navigation, on the view model that was
        // created.
        Configure(sourceSchemeType, sourceViewModel);
        return sourceViewModel;
    }

    private static void Configure(
        SourceSchemeType sourceSchemeType,
        ViewModelBase sourceViewModel)
    {
        // Only the images view model carries the 3D flag. With the images pair it is false for
        // Images and true for Images3D.
        if (sourceViewModel is EditChannelImagesSourceViewModel imagesSourceViewModel)
        {
            imagesSourceViewModel.Is3DSource =
                sourceSchemeType is SourceSchemeType.Images3D or SourceSchemeType.Camera3d;
        }
    }
}
