using System.Drawing;
using ConfigGUI.View.EditChannelModules.Module;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;

namespace ConfigGUI.ViewModel.EditChannelModules.Module;

/// <summary>
/// The RockChip line crossing detector: its sensitivity and the lines drawn over the video. Its
/// settings are set only when made, so each save puts a new copy into the channel.
/// </summary>
public sealed class AnalyticsModuleRcCrossLineViewModel(AnalyticServiceHttp httpService)
    : ZonesAnalyticsModuleBase<AnalyticsModuleRcCrossLine>(httpService)
{
    public override RcCrossLineDetectorSettings Detector => (RcCrossLineDetectorSettings)ChannelInfo.AnalyticsChannel
        .Analytics.Detectors[AnalyticsDetectorType.RcCrossLine];

    protected override bool IsPolygon => false;

    protected override string ZoneName => "Линия";

    protected override IEnumerable<IEnumerable<PointF>> Figures => Detector.Lines.Select(l => l.Points);

    protected override void SetFigures(IReadOnlyList<PointF[]> figures)
    {
        var d = Detector;
        ChannelInfo.AnalyticsChannel.Analytics.Detectors[AnalyticsDetectorType.RcCrossLine] = new RcCrossLineDetectorSettings
        {
            Engine = d.Engine, Sensitivity = d.Sensitivity, Lines = figures.Select(f => new Polyline { Points = f }).ToList(),
            Cross = d.Cross, Trespass = d.Trespass, StayTime = d.StayTime, Classes = d.Classes, Roi = d.Roi,
            MinSize = d.MinSize, MaxSize = d.MaxSize
        };
    }
}
