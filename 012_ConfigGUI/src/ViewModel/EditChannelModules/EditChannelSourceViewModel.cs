using ConfigGUI.Model.Data;
using ConfigGUI.Model.Video;
using ConfigGUI.Services;
using ConfigGUI.View.EditChannelModules;
using ConfigGUI.Utils;
using ConfigGUI.ViewModel.Base;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;

namespace ConfigGUI.ViewModel.EditChannelModules;

/// <summary>
/// The channel editor's source area: the channel and the player's services that the source
/// editors work with, and the channel's source scheme. The editor of each scheme is opened in
/// View.SourceContainer by EditChannelSourceViewHost, which swaps it when the scheme changes.
/// </summary>
public sealed class EditChannelSourceViewModel : HttpServiceViewModel<EditChannelSource, DataModel>
{
    private SourceSchemeType _sourceSchemeType;
    private EditChannelSourceViewHost _host;
    private bool _isDebugModeAvailable;

    public EditChannelSourceViewModel(AnalyticServiceHttp httpService) : base(httpService)
    {
    }

    public IReadOnlyList<SourceSchemeType> SourceSchemeTypes { get; } = Enum.GetValues<SourceSchemeType>();

    public SourceSchemeType SourceSchemeType
    {
        get => _sourceSchemeType;
        set
        {
            if (RaisePropertyChanged(ref _sourceSchemeType, value))
                _host?.HandleSourceSchemeChanged();
        }
    }

    /// <summary>
    /// The scheme's editor that the host shows.
    /// </summary>
    public ViewModelBase CurrentSourceViewModel => _host?.CurrentViewModel;

    /// <summary>
    /// The current editor's report whether the analytics server's debug stream can be shown.
    /// </summary>
    public bool IsDebugModeAvailable
    {
        get => _isDebugModeAvailable;
        private set => RaisePropertyChanged(ref _isDebugModeAvailable, value);
    }

    public void SetDebugModeAvailability(bool isAvailable) => IsDebugModeAvailable = isAvailable;

    /// <summary>
    /// The virtual tests of the analytics server: the test replaces the channel's video while the
    /// channel runs in debug mode.
    /// </summary>
    public VirtualTestsViewModel VirtualTests { get; private set; } = null!;

    public ServerData ActiveServerData => Model.Data.ActiveServer!.Data;

    public Version GetVersion() => ActiveServerData.ServerInfo.ApiVersion.GetVersion();

    public Uri GetVirtualTestsServerUri(ServerData serverData) => GetServerUri(serverData);

    public Task<IReadOnlyList<VirtualTestInfo>> LoadVirtualTestsAsync(Uri serverUri, CancellationToken cancellationToken)
        => _httpService.Server.GetServerVirtualTestsAsync(Parameters(serverUri), cancellationToken);

    public Task<VirtualTestSampleImage> LoadVirtualTestSampleAsync(Uri serverUri, string testId, CancellationToken cancellationToken)
        => _httpService.Server.GetVirtualTestSampleAsync(testId, Parameters(serverUri), cancellationToken);

    public ChannelInfo ChannelInfo { get; private set; } = null!;

    public IVideoControllerManager VideoController { get; private set; } = null!;

    public IVisualConnector VisualConnector { get; private set; } = null!;

    public ISaveSettingsProvider SaveSettingsProviderInternal { get; private set; } = null!;

    public ImageSize ImageSize { get; private set; } = null!;

    public IDebugModeController DebugModeController { get; private set; } = null!;

    public ServerConnectManager ServerConnectManager { get; private set; } = null!;

    protected override void OnParameterInitialized()
    {
        base.OnParameterInitialized();
        var context = EditChannelSourceContext.From(Parameter!);
        ChannelInfo = context.ChannelInfo;
        VideoController = context.VideoController;
        VisualConnector = context.VisualConnector;
        SaveSettingsProviderInternal = context.SaveSettingsProvider;
        ImageSize = context.ImageSize;
        DebugModeController = context.DebugModeController;
        ServerConnectManager = context.ServerConnectManager;
        VirtualTests = new VirtualTestsViewModel(this);
        SaveSettingsProviderInternal.SaveSettings += VirtualTests.HandleSaveSettings;
        ImageSize.SizeChanged += VirtualTests.HandleImageSizeChanged;
        _host = new EditChannelSourceViewHost(this, _httpService, SaveSettingsProviderInternal, context.ChangeSource,
            context.SelectedChannelChanged, SetDebugModeAvailability, VideoController, VisualConnector, DebugModeController,
            ServerConnectManager, SetTestingEnabled, "Источник не установлен");
        _host.Initialize();
        VirtualTests.InitializeFromChannelInfo();
    }

    private void SetTestingEnabled(bool isEnabled) => VirtualTests.SetTestingEnabled(isEnabled);

    public override void Dispose()
    {
        _host?.Dispose();
        if (VirtualTests != null)
        {
            SaveSettingsProviderInternal.SaveSettings -= VirtualTests.HandleSaveSettings;
            ImageSize.SizeChanged -= VirtualTests.HandleImageSizeChanged;
            VirtualTests.Dispose();
        }
        base.Dispose();
    }
}
