using System.Drawing;
using ConfigGUI.View.EditChannelModules.Module;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;

namespace ConfigGUI.ViewModel.EditChannelModules.Module;

/// <summary>
/// The intrusion detector: its sensitivity and the zones that an object must not enter.
/// </summary>
public sealed class AnalyticsModuleIntrusionViewModel(AnalyticServiceHttp httpService)
    : ZonesAnalyticsModuleBase<AnalyticsModuleIntrusion>(httpService)
{
    public override IntrusionDetectorSettings Detector => (IntrusionDetectorSettings)ChannelInfo.AnalyticsChannel
        .Analytics.Detectors.First(d => d.Key == AnalyticsDetectorType.Intrusion).Value;

    protected override string ZoneName => "Зона вторжения";

    protected override IEnumerable<IEnumerable<PointF>> Figures => Detector.Areas.Select(a => a.Points);

    protected override void SetFigures(IReadOnlyList<PointF[]> figures)
        => Detector.Areas = figures.Select(f => new Polygon { Points = f }).ToList();
}
