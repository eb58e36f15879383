using System.Drawing;
using ConfigGUI.View.EditChannelModules.Module;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;

namespace ConfigGUI.ViewModel.EditChannelModules.Module;

/// <summary>
/// The RockChip intrusion detector: its sensitivity, how long an object may stay, and its zones.
/// Its settings are set only when made, so each change puts a new copy into the channel.
/// </summary>
public sealed class AnalyticsModuleRcIntrusionViewModel(AnalyticServiceHttp httpService)
    : ZonesAnalyticsModuleBase<AnalyticsModuleRcIntrusion>(httpService)
{
    private double _stayTimeSeconds;

    public override RcIntrusionDetectorSettings Detector => (RcIntrusionDetectorSettings)ChannelInfo.AnalyticsChannel
        .Analytics.Detectors[AnalyticsDetectorType.RcIntrusion];

    public double StayTimeSeconds
    {
        get => _stayTimeSeconds;
        set => RaisePropertyChanged(ref _stayTimeSeconds, value);
    }

    protected override string ZoneName => "Зона вторжения";

    protected override IEnumerable<IEnumerable<PointF>> Figures => Detector.Areas.Select(a => a.Points);

    protected override void OnParameterInitialized()
    {
        base.OnParameterInitialized();
        StayTimeSeconds = Detector.StayTime.TotalSeconds;
    }

    protected override void OnPropertyChanged(string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        if (propertyName == nameof(StayTimeSeconds))
            Replace(Detector.Areas, TimeSpan.FromSeconds(StayTimeSeconds));
    }

    protected override void SetFigures(IReadOnlyList<PointF[]> figures)
        => Replace(figures.Select(f => new Polygon { Points = f }).ToList(), Detector.StayTime);

    private void Replace(IReadOnlyList<Polygon> areas, TimeSpan stayTime)
    {
        var d = Detector;
        ChannelInfo.AnalyticsChannel.Analytics.Detectors[AnalyticsDetectorType.RcIntrusion] = new RcIntrusionDetectorSettings
        {
            Engine = d.Engine, Sensitivity = d.Sensitivity, Areas = areas, Cross = d.Cross, Trespass = d.Trespass,
            StayTime = stayTime, Classes = d.Classes, Roi = d.Roi, MinSize = d.MinSize, MaxSize = d.MaxSize
        };
    }
}
