using System.Windows.Controls;
using System.Windows.Input;
using Config.GUI.Helpers.Wpf;
using ConfigGUI.Model.Data;
using ConfigGUI.View.EditChannelModules.Module;
using ConfigGUI.ViewModel.Base;
using TelreRex.Analytics.SDK;
using AnalyseOptions = ConfigGUI.Model.Data.AnalyseOptions;
using TelreRex.Analytics.SDK.Http;

namespace ConfigGUI.ViewModel.EditChannelModules.Module;

/// <summary>
/// The channel's common analysis settings (the "Общие настройки" module): frame rate and scale,
/// tracking, shadows, lights, region and processor, edited in the channel's AnalyseOptions and
/// saved with the channel. Its two containers lie over the video in the channel editor
/// (EditChannel): the zone and perspective editors and the detector editors put their figures into PluginContainer, the face size
/// editors into FacesModulesContainer.
/// </summary>
public sealed class AnalyticsModuleCommonViewModel : HttpServiceViewModel<AnalyticsModuleCommon, DataModel>
{
    public static ContentControl PluginContainer { get; } = new();

    public static ContentControl FacesModulesContainer { get; } = new();

    public AnalyticsModuleCommonViewModel(AnalyticServiceHttp httpService) : base(httpService)
    {
        EditPerspectiveCommand = new CommandHandler(EditPerspective, () => ChannelInfo != null && Editor == null);
        EditZoneCommand = new CommandHandler(EditZone, () => ChannelInfo != null && Editor == null);
    }

    /// <summary>
    /// Opens the process zone editor over the video: the cells that the detectors analyse, painted
    /// with a brush and written into the channel's process mask when it is applied.
    /// </summary>
    public ICommand EditZoneCommand { get; }

    /// <summary>
    /// Opens the perspective editor over the video: the camera's perspective as a four-point figure,
    /// written back into the scene's camera settings when it is applied.
    /// </summary>
    public ICommand EditPerspectiveCommand { get; }

    private ISaveSettingsProvider? _saveSettingsProvider;
    private ImageSize? _imageSize;
    private AnalyticsModuleCommonSettingsEditingBaseViewModel? _editor;

    /// <summary>
    /// The overlay editor that is open, shown with its Apply and Cancel commands.
    /// </summary>
    public AnalyticsModuleCommonSettingsEditingBaseViewModel? Editor
    {
        get => _editor;
        private set => RaisePropertyChanged(ref _editor, value);
    }

    private void EditPerspective()
    {
        var camera = ChannelInfo!.AnalyticsChannel.Analytics.Scene.Camera;
        Editor = new AnalyticsModuleCommonSettingsPerspectiveEditingViewModel(camera.Perspective, _imageSize!,
            _saveSettingsProvider!, CloseEditor, perspective => camera.Perspective = perspective);
    }

    private void EditZone()
        => Editor = new AnalyticsModuleCommonSettingsZoneEditingViewModel(ChannelInfo!, _imageSize!, _saveSettingsProvider!, CloseEditor);

    private void CloseEditor()
    {
        Editor?.Dispose();
        Editor = null;
        PluginContainer.Content = null;
    }

    public override void Dispose()
    {
        CloseEditor();
        base.Dispose();
    }

    public ChannelInfo? ChannelInfo { get; private set; }

    public AnalyseOptions? Analyse => ChannelInfo?.AnalyticsChannel.Analytics.Analyse;

    /// <summary>
    /// The licensed options: neural and 3D tracking and skeleton tracking are offered only where
    /// the licence holds them.
    /// </summary>
    public bool IsNeuroTrackingAvailable => IsAvailable(AnalyticsDetectorOption.NeuroTracking);

    public bool IsNeuroTracking3DAvailable => IsAvailable(AnalyticsDetectorOption.NeuroTracking3D);

    public bool IsSkeletonTrackingAvailable => IsAvailable(AnalyticsDetectorOption.SkeletonTracking);

    public bool IsDynamicModeAvailable => IsAvailable(AnalyticsDetectorOption.DynamicMode);

    private IReadOnlyDictionary<AnalyticsDetectorOption, int> _availableOptions = new Dictionary<AnalyticsDetectorOption, int>();

    private bool IsAvailable(AnalyticsDetectorOption option) => _availableOptions.TryGetValue(option, out var count) && count > 0;

    protected override void OnParameterInitialized()
    {
        (ChannelInfo channelInfo, ISaveSettingsProvider saveSettingsProvider, ImageSize imageSize, Dictionary<AnalyticsDetectorOption, int> availableOptions) =
            ((ChannelInfo, ISaveSettingsProvider, ImageSize, Dictionary<AnalyticsDetectorOption, int>))Parameter!;
        ChannelInfo = channelInfo;
        _saveSettingsProvider = saveSettingsProvider;
        _imageSize = imageSize;
        _availableOptions = availableOptions ?? new Dictionary<AnalyticsDetectorOption, int>();
        saveSettingsProvider.IsSaveBtnEnabled = true;
        OnPropertyChanged(nameof(Analyse));
        OnPropertyChanged(nameof(IsNeuroTrackingAvailable));
        OnPropertyChanged(nameof(IsNeuroTracking3DAvailable));
        OnPropertyChanged(nameof(IsSkeletonTrackingAvailable));
        OnPropertyChanged(nameof(IsDynamicModeAvailable));
    }
}
