using ConfigGUI.View.EditChannelModules.Module;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;

namespace ConfigGUI.ViewModel.EditChannelModules.Module;

/// <summary>
/// The 3D room control: its sensitivity, the heights it counts, the most people allowed and the time before an alarm.
/// </summary>
public sealed class AnalyticsModuleRoomControl3DViewModel(AnalyticServiceHttp httpService)
    : AnalyticsModuleBase<AnalyticsModuleRoomControl3D>(httpService)
{
    private float _minHeight;
    private float _maxHeight;
    private bool _controlMaxObjectCount;
    private int _maxObjectCount;
    private bool _controlPassageway;
    private double _minimumTimeSeconds;

    public override RoomControlDetectorSettings3D Detector => (RoomControlDetectorSettings3D)ChannelInfo.AnalyticsChannel.Analytics.Detectors[AnalyticsDetectorType.RoomControl3D];

    public float MinHeight
    {
        get => _minHeight;
        set => RaisePropertyChanged(ref _minHeight, value);
    }

    public float MaxHeight
    {
        get => _maxHeight;
        set => RaisePropertyChanged(ref _maxHeight, value);
    }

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
        MinHeight = Detector.MinHeight;
        MaxHeight = Detector.MaxHeight;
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
            case nameof(MinHeight):
                Detector.MinHeight = MinHeight;
                break;
            case nameof(MaxHeight):
                Detector.MaxHeight = MaxHeight;
                break;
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
