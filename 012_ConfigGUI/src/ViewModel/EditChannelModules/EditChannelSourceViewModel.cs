using ConfigGUI.Model.Data;
using ConfigGUI.Model.Video;
using ConfigGUI.Services;
using ConfigGUI.View.EditChannelModules;
using ConfigGUI.ViewModel.Base;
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
        _host = new EditChannelSourceViewHost(this, _httpService, SaveSettingsProviderInternal, context.ChangeSource,
            context.SelectedChannelChanged, SetDebugModeAvailability, VideoController, VisualConnector, DebugModeController,
            ServerConnectManager, SetTestingEnabled, "Источник не установлен");
        _host.Initialize();
    }

    private void SetTestingEnabled(bool isEnabled)
    {
    }

    public override void Dispose()
    {
        _host?.Dispose();
        base.Dispose();
    }
}
