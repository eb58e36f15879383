/*
 * Edits a channel's RcPPEDetector settings in the same way as the bracelet module, with two
 * equipment flags in place of the frame flag. OnParameterInitialized loads the stored settings,
 * and OnPropertyChanged writes each change back to the settings object. The analyze-area editor
 * reads the ROI as a mask and writes the edited mask back. RequireHelmet and RequireVest keep one
 * rule: at least one must stay true, and an attempt to clear the last one is reverted.
 */
using System.Drawing;
using System.Linq;
using ConfigGUI.Utils;
using ConfigGUI.ViewModel.EditChannelModules;
using Config.GUI.Helpers.Wpf;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;
using ConfigGUI.View.EditChannelModules.Module;

namespace ConfigGUI.ViewModel.EditChannelModules.Module;

internal class AnalyticsModuleRcPPEDetectorViewModel : HumanModule<AnalyticsModuleRcPPEDetectorView>
{
    private bool _isEventRepeat;
    private bool _requireHelmet;
    private bool _requireVest;
    private int _eventRepeatSec;
    private AnalyzeAreaEditorViewModel? _analyzeAreaEditorViewModel;

    /// <summary>
    /// Resolved on every access; First throws InvalidOperationException if the channel has no
    /// RcPPEDetector entry.
    /// </summary>
    public override RcPPEDetectorSettings Detector => (RcPPEDetectorSettings)ChannelInfo.AnalyticsChannel
        .Analytics.Detectors
        .First(d => d.Key == AnalyticsDetectorType.RcPPEDetector)
        .Value;

    public AnalyzeAreaEditorViewModel? AnalyzeAreaEditorViewModel
    {
        get => _analyzeAreaEditorViewModel;
        set => RaisePropertyChanged(ref _analyzeAreaEditorViewModel, value);
    }

    public bool RequireHelmet
    {
        get => _requireHelmet;
        set => RaisePropertyChanged(ref _requireHelmet, value);
    }

    public bool RequireVest
    {
        get => _requireVest;
        set => RaisePropertyChanged(ref _requireVest, value);
    }

    public bool IsEventRepeat
    {
        get => _isEventRepeat;
        set => RaisePropertyChanged(ref _isEventRepeat, value);
    }

    public int EventRepeatSec
    {
        get => _eventRepeatSec;
        set => RaisePropertyChanged(ref _eventRepeatSec, value);
    }

    public CommandHandler EditAnalyzeAreaCommand { get; }

    public AnalyticsModuleRcPPEDetectorViewModel(AnalyticServiceHttp httpService) : base(httpService)
    {
        // Disabled while either human-size editor is active.
        EditAnalyzeAreaCommand = new CommandHandler(
            EditAnalyzeAreaHandler,
            () => !IsEditMinHumanSize && !IsEditMaxHumanSize);
    }

    /// <summary>
    /// Human-size values from the base class are stored on the PPE detector settings.
    /// </summary>
    protected override void SetMinHumanSize(SizeF value) => Detector.MinHumanSize = value;

    protected override void SetMaxHumanSize(SizeF value) => Detector.MaxHumanSize = value;

    protected override void OnParameterInitialized()
    {
        // A required flag is applied before the other one, so the at-least-one guard in
        // OnPropertyChanged never sees both off while loading.
        base.OnParameterInitialized();
        IsEventRepeat = Detector.IsEventRepeat;
        EventRepeatSec = Detector.EventRepeatSec;
        // Example: with vest stored as true and helmet as false, vest is set first, so when helmet
        // is applied as false the guard already sees vest on.
        if (Detector.RequireVest)
        {
            RequireVest = Detector.RequireVest;
            RequireHelmet = Detector.RequireHelmet;
        }
        else
        {
            RequireHelmet = Detector.RequireHelmet;
            RequireVest = Detector.RequireVest;
        }
    }

    protected override void OnPropertyChanged(string? propertyName = null)
    {
        // Base handling runs first; only the names listed below are copied to Detector.
        base.OnPropertyChanged(propertyName);

        switch (propertyName)
        {
            case nameof(Sensitivity):
                Detector.Sensitivity = Sensitivity;
                break;

            case nameof(IsEventRepeat):
                Detector.IsEventRepeat = IsEventRepeat;
                break;

            case nameof(EventRepeatSec):
                Detector.EventRepeatSec = EventRepeatSec;
                break;

            case nameof(RequireHelmet):
                // Example: with helmet on and vest off, clearing the helmet trips this guard,
                // which sets RequireHelmet back to true before it is written, so
                // Detector.RequireHelmet stays true.
                if (!RequireHelmet && !RequireVest) RequireHelmet = true;
                Detector.RequireHelmet = RequireHelmet;
                break;

            case nameof(RequireVest):
                // The same rule for the vest: clearing the vest while the helmet is off switches
                // the vest back on before it is written.
                if (!RequireHelmet && !RequireVest) RequireVest = true;
                Detector.RequireVest = RequireVest;
                break;
        }
    }

    private void EditAnalyzeAreaHandler()
    {
        // The current ROI goes in as a mask; the close callback discards the edit and the process
        // callback applies it.
        AnalyzeAreaEditorViewModel = new AnalyzeAreaEditorViewModel(
            MaskUtils.GetMask(Detector.Roi),
            false,
            ImageSize,
            SaveSettingsProvider,
            CloseAnalyzeAreaEditor,
            ProcessAnalyzeAreaActiveCallback);
    }

    private void ProcessAnalyzeAreaActiveCallback(byte[,] processMask)
    {
        // Stores the edited mask as the new ROI before closing the editor.
        Detector.Roi = MaskUtils.Create(processMask);
        CloseAnalyzeAreaEditor();
    }

    private void CloseAnalyzeAreaEditor()
    {
        if (AnalyzeAreaEditorViewModel != null)
        {
            // ReSharper disable once ConstantConditionalAccessQualifier
            AnalyzeAreaEditorViewModel?.Dispose();
            AnalyzeAreaEditorViewModel = null;
        }

        // Runs even when no editor was open, restoring _constructorFigure in the plugin container.
        AnalyticsModuleCommonViewModel.PluginContainer.Content = _constructorFigure;
    }
}
