using ConfigGUI.View.EditChannelModules.Module;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;

namespace ConfigGUI.ViewModel.EditChannelModules.Module;

/// <summary>
/// The RockChip motion detector: its sensitivity and the level of motion that raises the alarm.
/// </summary>
public sealed class AnalyticsModuleRcMotionDetectorViewModel(AnalyticServiceHttp httpService)
    : AnalyticsModuleBase<AnalyticsModuleRcMotionDetectorView>(httpService)
{
    private float _alarmLevel;

    public override RcMotionDetectorSettings Detector => (RcMotionDetectorSettings)ChannelInfo.AnalyticsChannel.Analytics.Detectors[AnalyticsDetectorType.RcMotion];

    public float AlarmLevel
    {
        get => _alarmLevel;
        set => RaisePropertyChanged(ref _alarmLevel, value);
    }

    protected override void OnParameterInitialized()
    {
        base.OnParameterInitialized();
        AlarmLevel = Detector.AlarmLevel;
    }

    protected override void OnPropertyChanged(string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        switch (propertyName)
        {
            case nameof(AlarmLevel):
                Detector.AlarmLevel = AlarmLevel;
                break;
        }
    }
}
