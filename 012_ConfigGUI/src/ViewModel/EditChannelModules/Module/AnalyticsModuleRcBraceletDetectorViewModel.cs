/*
 * Edits a channel's RcBraceletDetector settings through bindable properties.
 * OnParameterInitialized copies the stored settings into the properties. OnPropertyChanged writes
 * each later change of Sensitivity, IsEventRepeat, EventRepeatSec or RequireFrame straight back to
 * the settings object. The analyze-area command opens an editor view model built from the current
 * ROI: applying writes the new mask to Roi, and closing disposes the editor and restores
 * _constructorFigure in the plugin container.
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

internal class AnalyticsModuleRcBraceletDetectorViewModel : HumanModule<AnalyticsModuleRcBraceletDetectorView>
{
    private bool _isEventRepeat;
    private bool _requireFrame;
    private int _eventRepeatSec;
    private AnalyzeAreaEditorViewModel? _analyzeAreaEditorViewModel;

    /// <summary>
    /// Looked up on every access rather than cached; First throws InvalidOperationException if the
    /// channel has no RcBraceletDetector entry.
    /// </summary>
    public override RcBraceletDetectorSettings Detector => (RcBraceletDetectorSettings)ChannelInfo.AnalyticsChannel
        .Analytics.Detectors
        .First(d => d.Key == AnalyticsDetectorType.RcBraceletDetector)
        .Value;

    public AnalyzeAreaEditorViewModel? AnalyzeAreaEditorViewModel
    {
        get => _analyzeAreaEditorViewModel;
        set => RaisePropertyChanged(ref _analyzeAreaEditorViewModel, value);
    }

    public bool RequireFrame
    {
        get => _requireFrame;
        set => RaisePropertyChanged(ref _requireFrame, value);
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

    public AnalyticsModuleRcBraceletDetectorViewModel(AnalyticServiceHttp httpService) : base(httpService)
    {
        // The area editor cannot be opened while either human-size editor is active.
        EditAnalyzeAreaCommand = new CommandHandler(
            EditAnalyzeAreaHandler,
            () => !IsEditMinHumanSize && !IsEditMaxHumanSize);
    }

    /// <summary>
    /// Human-size values chosen through the base class are stored on the bracelet detector
    /// settings.
    /// </summary>
    protected override void SetMinHumanSize(SizeF value) => Detector.MinHumanSize = value;

    protected override void SetMaxHumanSize(SizeF value) => Detector.MaxHumanSize = value;

    protected override void OnParameterInitialized()
    {
        base.OnParameterInitialized();
        IsEventRepeat = Detector.IsEventRepeat;
        EventRepeatSec = Detector.EventRepeatSec;
        RequireFrame = Detector.RequireFrame;
    }

    protected override void OnPropertyChanged(string? propertyName = null)
    {
        // The base handler runs first; only the names listed below are mirrored to Detector, and
        // other properties stay view-only.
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

            case nameof(RequireFrame):
                Detector.RequireFrame = RequireFrame;
                break;
        }
    }

    private void EditAnalyzeAreaHandler()
    {
        // The editor gets the current ROI as a mask plus two callbacks: CloseAnalyzeAreaEditor to
        // discard and ProcessAnalyzeAreaActiveCallback to apply.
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
        // The edited mask replaces Roi before the editor closes, so closing does not lose the
        // edit.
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

        // Runs even when no editor was open, so the container ends up showing _constructorFigure.
        AnalyticsModuleCommonViewModel.PluginContainer.Content = _constructorFigure;
    }
}
