using ConfigGUI.View.EditChannelModules.Module;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;

namespace ConfigGUI.ViewModel.EditChannelModules.Module;

/// <summary>
/// The gesture detector: its sensitivity, the confidence a gesture needs and the time it must last.
/// </summary>
public sealed class AnalyticsModuleGestureDetectorViewModel(AnalyticServiceHttp httpService)
    : AnalyticsModuleBase<AnalyticsModuleGestureDetectorView>(httpService)
{
    private float _threshold;
    private double _reactionTimeSeconds;

    public override GestureDetectorSettings Detector => (GestureDetectorSettings)ChannelInfo.AnalyticsChannel.Analytics.Detectors[AnalyticsDetectorType.GestureDetector];

    public float Threshold
    {
        get => _threshold;
        set => RaisePropertyChanged(ref _threshold, value);
    }

    public double ReactionTimeSeconds
    {
        get => _reactionTimeSeconds;
        set => RaisePropertyChanged(ref _reactionTimeSeconds, value);
    }

    protected override void OnParameterInitialized()
    {
        base.OnParameterInitialized();
        Threshold = Detector.Threshold;
        ReactionTimeSeconds = Detector.ReactionTime.TotalSeconds;
    }

    protected override void OnPropertyChanged(string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        switch (propertyName)
        {
            case nameof(Threshold):
                Detector.Threshold = Threshold;
                break;
            case nameof(ReactionTimeSeconds):
                Detector.ReactionTime = TimeSpan.FromSeconds(ReactionTimeSeconds);
                break;
        }
    }
}
