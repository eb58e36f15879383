/*
 * Edits the Sabotage detector settings of one channel. OnParameterInitialized unpacks the
 * (ChannelInfo, ISaveSettingsProvider, ImageSize) tuple and ignores the image size. It splits the
 * detector's Kind flags into three checkboxes and copies sensitivity and reaction time.
 * OnPropertyChanged writes each change back to the detector. The three flags are recombined into
 * Kind, which is never written as None, and Save is enabled only while at least one kind is
 * checked.
 */
using Config.GUI;
using ConfigGUI.Model.Data;
using ConfigGUI.View.EditChannelModules.Module;
using ConfigGUI.ViewModel.Base;
using ConfigGUI.ViewModel.EditChannelModules;
using ChannelInfo = ConfigGUI.ViewModel.EditChannelModules.ChannelInfo;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;
using System;
using System.Linq;

namespace ConfigGUI.ViewModel;

public sealed class AnalyticsModuleSabotageViewModel :
    HttpServiceViewModel<AnalyticsModuleSabotage, DataModel>
{
    public ChannelInfo ChannelInfo { get; set; }

    /// <summary>
    /// Looked up on every access. It throws if ChannelInfo is unset or has no Sabotage entry.
    /// </summary>
    private SabotageDetectorSettings Detector => (SabotageDetectorSettings)ChannelInfo.AnalyticsChannel.Analytics.Detectors.First(d => d.Key == AnalyticsDetectorType.Sabotage).Value;

    private ISaveSettingsProvider _saveSettingsProvider;

    private bool _isUnfocusDetecting;
    public bool IsUnfocusDetecting
    {
        get => _isUnfocusDetecting;
        set => RaisePropertyChanged(ref _isUnfocusDetecting, value);
    }

    private bool _isFlashDetecting;
    public bool IsFlashDetecting
    {
        get => _isFlashDetecting;
        set => RaisePropertyChanged(ref _isFlashDetecting, value);
    }

    private bool _isDarkDetecting;
    public bool IsDarkDetecting
    {
        get => _isDarkDetecting;
        set => RaisePropertyChanged(ref _isDarkDetecting, value);
    }

    private float _sensitivity;

    public float Sensitivity
    {
        get => _sensitivity;
        set => RaisePropertyChanged(ref _sensitivity, value);
    }

    private TimeSpan _reactionTime;

    public TimeSpan ReactionTime
    {
        get => _reactionTime;
        set => RaisePropertyChanged(ref _reactionTime, value);
    }
    
    protected override void OnParameterInitialized()
    {
        (ChannelInfo channelInfo, ISaveSettingsProvider saveSettingsProvider, _) = ((ChannelInfo, ISaveSettingsProvider, ImageSize))Parameter;

        ChannelInfo = channelInfo;
        _saveSettingsProvider = saveSettingsProvider;

        // Each checkbox reflects one bit of the stored Kind, for example Unfocus|Dark checks the
        // first and third.
        SabotageKind kind = Detector.Kind;
        IsUnfocusDetecting = kind.HasFlag(SabotageKind.Unfocus);
        IsFlashDetecting = kind.HasFlag(SabotageKind.Flash);
        IsDarkDetecting = kind.HasFlag(SabotageKind.Dark);
        Sensitivity = Detector.Sensitivity;
        ReactionTime = Detector.ReactionTime;

        // The explicit Save assignment is needed because the field starts false. When a kind is
        // enabled, Validate leaves IsNoOneAnalyzerEnabled false, raises no notification, and the
        // OnPropertyChanged branch that updates Save never runs.
        Validate();
        _saveSettingsProvider.IsSaveBtnEnabled = !IsNoOneAnalyzerEnabled;
    }

    protected override void OnPropertyChanged(string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);

        switch (propertyName)
        {
            case nameof(IsUnfocusDetecting):
            case nameof(IsFlashDetecting):
            case nameof(IsDarkDetecting):
                SabotageKind kind = CreateKind(IsUnfocusDetecting, IsFlashDetecting, IsDarkDetecting);
                // When all three are unchecked the detector keeps its previous Kind, and Validate
                // disables Save instead.
                if (kind != SabotageKind.None)
                    Detector.Kind = kind;
                Validate();
                break;
            
            case nameof(Sensitivity):
                Detector.Sensitivity = Sensitivity;
                break;

            case nameof(ReactionTime):
                Detector.ReactionTime = ReactionTime;
                break;
            
            case nameof(IsNoOneAnalyzerEnabled):
                _saveSettingsProvider.IsSaveBtnEnabled = !IsNoOneAnalyzerEnabled;
                break;
            
            default:
                break;
        }
    }

    /// <summary>
    /// Combines the selected bits, for example unfocus and dark give Unfocus|Dark, and none
    /// selected gives None.
    /// </summary>
    private static SabotageKind CreateKind(bool isUnfocusDetecting, bool isFlashDetecting, bool isDarkDetecting)
    {
        SabotageKind kind = SabotageKind.None;
        if (isUnfocusDetecting) kind |= SabotageKind.Unfocus;
        if (isFlashDetecting) kind |= SabotageKind.Flash;
        if (isDarkDetecting) kind |= SabotageKind.Dark;
        
        return kind;
    }

    private void Validate()
    {
        IsNoOneAnalyzerEnabled = !IsUnfocusDetecting && !IsFlashDetecting && !IsDarkDetecting;
    }

    private bool _isNoOneAnalyzerEnabled;
    /// <summary>
    /// Raises a notification only when the value actually changes. OnPropertyChanged reacts to that
    /// notification by setting the Save button.
    /// </summary>
    public bool IsNoOneAnalyzerEnabled
    {
        get => _isNoOneAnalyzerEnabled;
        set
        {
            if (_isNoOneAnalyzerEnabled == value)
                return;
            _isNoOneAnalyzerEnabled = value;
            OnPropertyChanged();
        }
    }

    public AnalyticsModuleSabotageViewModel(AnalyticServiceHttp httpService) : base(httpService)
    {

    }
} 
