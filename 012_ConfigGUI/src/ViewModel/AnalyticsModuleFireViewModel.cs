/*
 * Binds a channel's fire-detector sensitivity and alarm time to two editable properties.
 * OnParameterInitialized unpacks the parameter tuple, enables saving, and copies both values from
 * the detector. OnPropertyChanged then writes each change back. Detector is looked up again on
 * every access, so ChannelInfo must be set first.
 */
using ConfigGUI.Model.Data;
using ConfigGUI.View.EditChannelModules.Module;
using ConfigGUI.ViewModel.Base;
using ConfigGUI.ViewModel.EditChannelModules;
using ChannelInfo = ConfigGUI.ViewModel.EditChannelModules.ChannelInfo;

using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;


namespace ConfigGUI.ViewModel;

public sealed class AnalyticsModuleFireViewModel(AnalyticServiceHttp httpService)
    : HttpServiceViewModel<AnalyticsModuleFire, DataModel>(httpService)
{
    private ChannelInfo? ChannelInfo { get; set; }
    private ISaveSettingsProvider? _saveSettingsProvider;

    private FireDetectorSettings Detector => (FireDetectorSettings)ChannelInfo!.AnalyticsChannel.Analytics.Detectors
        .First(d => d.Key == AnalyticsDetectorType.Fire).Value;

    private float _sensitivity;
    public float Sensitivity
    {
        get => _sensitivity;
        set => RaisePropertyChanged(ref _sensitivity, value);
    }

    private int _alarmTimeSeconds;
    public int AlarmTimeSeconds
    {
        get => _alarmTimeSeconds;
        set => RaisePropertyChanged(ref _alarmTimeSeconds, value);
    }

    protected override void OnParameterInitialized()
    {
        // Parameter must be this three-item tuple, or the cast throws.
        var parameters = ((ChannelInfo, ISaveSettingsProvider, ImageSize))Parameter;
        ChannelInfo = parameters.Item1;
        _saveSettingsProvider = parameters.Item2;

        _saveSettingsProvider.IsSaveBtnEnabled = true;

        Sensitivity = Detector.Sensitivity;
        // Alarm time is shown as whole seconds; the cast truncates, so 90.7 s shows as 90.
        AlarmTimeSeconds = (int)Detector.AlarmTime.TotalSeconds;
    }

    protected override void OnPropertyChanged(string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);

        switch (propertyName)
        {
            case nameof(Sensitivity):
                Detector.Sensitivity = Sensitivity;
                break;
            case nameof(AlarmTimeSeconds):
                // Converts back to a TimeSpan of whole seconds, e.g. 45 becomes 45 s.
                Detector.AlarmTime = TimeSpan.FromSeconds(AlarmTimeSeconds);
                break;
        }
    }
}
