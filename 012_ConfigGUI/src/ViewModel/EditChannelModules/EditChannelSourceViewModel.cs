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
/// View.SourceContainer by EditChannelSourceViewHost, which stays out of the build (README).
/// </summary>
public sealed class EditChannelSourceViewModel : HttpServiceViewModel<EditChannelSource, DataModel>
{
    private SourceSchemeType _sourceSchemeType;

    public EditChannelSourceViewModel(AnalyticServiceHttp httpService) : base(httpService)
    {
    }

    public IReadOnlyList<SourceSchemeType> SourceSchemeTypes { get; } = Enum.GetValues<SourceSchemeType>();

    public SourceSchemeType SourceSchemeType
    {
        get => _sourceSchemeType;
        set => RaisePropertyChanged(ref _sourceSchemeType, value);
    }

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
        SourceSchemeType = ChannelInfo.AnalyticsChannel.GetSourceSchemeType();
        // The scheme's editor reports the channel's source through ChangeSource when it opens; while
        // its host stays out, the owner reports the saved source, so that the editor's analysis,
        // automation and groups areas appear.
        context.ChangeSource();
    }
}
