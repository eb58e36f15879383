using ConfigGUI.View.EditChannelModules.Module;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;

namespace ConfigGUI.ViewModel.EditChannelModules.Module;

/// <summary>
/// The room control: its sensitivity, the most people allowed in the room, the passage control and the time before an alarm.
/// </summary>
public sealed class AnalyticsModuleRoomControlViewModel(AnalyticServiceHttp httpService)
    : AnalyticsModuleBase<AnalyticsModuleRoomControl>(httpService)
{
    private bool _controlMaxObjectCount;
    private int _maxObjectCount;
    private bool _controlPassageway;
    private double _minimumTimeSeconds;

    public override RoomControlDetectorSettings Detector => (RoomControlDetectorSettings)ChannelInfo.AnalyticsChannel.Analytics.Detectors[AnalyticsDetectorType.RoomControl];

    public bool ControlMaxObjectCount
    {
        get => _controlMaxObjectCount;
        set => RaisePropertyChanged(ref _controlMaxObjectCount, value);
    }

    public int MaxObjectCount
    {
        get => _maxObjectCount;
        set => RaisePropertyChanged(ref _maxObjectCount, value);
    }

    public bool ControlPassageway
    {
        get => _controlPassageway;
        set => RaisePropertyChanged(ref _controlPassageway, value);
    }

    public double MinimumTimeSeconds
    {
        get => _minimumTimeSeconds;
        set => RaisePropertyChanged(ref _minimumTimeSeconds, value);
    }

    protected override void OnParameterInitialized()
    {
        base.OnParameterInitialized();
        ControlMaxObjectCount = Detector.ControlMaxObjectCount;
        MaxObjectCount = Detector.MaxObjectCount;
        ControlPassageway = Detector.ControlPassageway;
        MinimumTimeSeconds = Detector.MinimumTime.TotalSeconds;
    }

    protected override void OnPropertyChanged(string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        switch (propertyName)
        {
            case nameof(ControlMaxObjectCount):
                Detector.ControlMaxObjectCount = ControlMaxObjectCount;
                break;
            case nameof(MaxObjectCount):
                Detector.MaxObjectCount = MaxObjectCount;
                break;
            case nameof(ControlPassageway):
                Detector.ControlPassageway = ControlPassageway;
                break;
            case nameof(MinimumTimeSeconds):
                Detector.MinimumTime = TimeSpan.FromSeconds(MinimumTimeSeconds);
                break;
        }
    }
}
