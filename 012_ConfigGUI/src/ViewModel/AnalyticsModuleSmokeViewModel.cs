/*
 * Edits the smoke detector's sensitivity and alarm time. OnParameterInitialized unpacks the
 * channel and the save-settings provider from Parameter, turns on the save button and loads both
 * values. OnPropertyChanged then writes each later change straight back into the detector
 * settings, with no separate apply step.
 */
using Config.GUI.Helpers.Wpf;
using ConfigGUI.View.EditChannelModules.Module;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;
using ConfigGUI.Model.Data;
using ConfigGUI.ViewModel.Base;
using ConfigGUI.ViewModel.EditChannelModules;
using ChannelInfo = ConfigGUI.ViewModel.EditChannelModules.ChannelInfo;
namespace ConfigGUI.ViewModel;

public sealed class AnalyticsModuleSmokeViewModel : HttpServiceViewModel<AnalyticsModuleSmoke, DataModel>
{
    private ISaveSettingsProvider _saveSettingsProvider = null!;
    private float _sensitivity;
    private int _alarmTimeSeconds;
    
    private ChannelInfo ChannelInfo { get; set; } = null!;
    
    /// <summary>
    /// Throws if the channel has no smoke entry, and fails the cast if that entry is of another
    /// settings type.
    /// </summary>
    private SmokeDetectorSettings Detector => 
        (SmokeDetectorSettings)ChannelInfo.AnalyticsChannel.Analytics.Detectors.First(d => d.Key == AnalyticsDetectorType.Smoke).Value;

    public float Sensitivity
    {
        get => _sensitivity;
        set => RaisePropertyChanged(ref _sensitivity, value);
    }

    public int AlarmTimeSeconds
    {
        get => _alarmTimeSeconds;
        set => RaisePropertyChanged(ref _alarmTimeSeconds, value);
    }

    public AnalyticsModuleSmokeViewModel(AnalyticServiceHttp httpService) : base(httpService)
    {
    }

    protected override void OnParameterInitialized()
    {
        (ChannelInfo channelInfo, ISaveSettingsProvider saveSettingsProvider, var _) =
            ((ChannelInfo, ISaveSettingsProvider, ImageSize))Parameter;
        ChannelInfo = channelInfo;
        _saveSettingsProvider = saveSettingsProvider;
        _saveSettingsProvider.IsSaveBtnEnabled = true;
        
        Sensitivity = Detector.Sensitivity;
        // Casting truncates fractional seconds. For example, 2.7 s loads as 2.
        AlarmTimeSeconds = (int)Detector.AlarmTime.TotalSeconds;
    }
    
    protected override void OnPropertyChanged(string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        
        // Only these two properties are copied back to the detector. Every other change name falls
        // through unhandled.
        switch (propertyName)
        {
            case nameof(Sensitivity):
                Detector.Sensitivity = Sensitivity;
                break;
            case nameof(AlarmTimeSeconds):
                // Whole seconds become a TimeSpan. For example, 5 becomes 00:00:05.
                Detector.AlarmTime = TimeSpan.FromSeconds(AlarmTimeSeconds);
                break;
        }
    }
}
