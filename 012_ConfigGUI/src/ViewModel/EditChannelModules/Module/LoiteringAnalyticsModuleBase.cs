using System.Drawing;
using System.Windows.Controls;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;

namespace ConfigGUI.ViewModel.EditChannelModules.Module;

/// <summary>
/// A loitering detector (default or RockChip engine): its sensitivity, how long a person may stay,
/// and the zones it watches. Its settings are set only when made, so each change puts a new copy
/// into the channel.
/// </summary>
public abstract class LoiteringAnalyticsModuleBase<TView, TSettings>(AnalyticServiceHttp httpService)
    : ZonesAnalyticsModuleBase<TView>(httpService)
    where TView : UserControl where TSettings : LoiteringDetectorSettings, new()
{
    protected abstract AnalyticsDetectorType DetectorType { get; }

    private double _reactionTimeSeconds;

    public override TSettings Detector => (TSettings)ChannelInfo.AnalyticsChannel.Analytics.Detectors[DetectorType];

    public double ReactionTimeSeconds
    {
        get => _reactionTimeSeconds;
        set => RaisePropertyChanged(ref _reactionTimeSeconds, value);
    }

    protected override string ZoneName => "Зона праздношатания";

    protected override IEnumerable<IEnumerable<PointF>> Figures => Detector.Areas.Select(a => a.Points);

    protected override void OnParameterInitialized()
    {
        base.OnParameterInitialized();
        ReactionTimeSeconds = Detector.ReactionTime.TotalSeconds;
    }

    protected override void OnPropertyChanged(string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        if (propertyName == nameof(ReactionTimeSeconds))
            Replace(Detector.Areas, TimeSpan.FromSeconds(ReactionTimeSeconds));
    }

    protected override void SetFigures(IReadOnlyList<PointF[]> figures)
        => Replace(figures.Select(f => new Polygon { Points = f }).ToList(), Detector.ReactionTime);

    private void Replace(IReadOnlyList<Polygon> areas, TimeSpan reactionTime)
    {
        var d = Detector;
        ChannelInfo.AnalyticsChannel.Analytics.Detectors[DetectorType] = new TSettings
        {
            Engine = d.Engine, Sensitivity = d.Sensitivity, MinHumanSize = d.MinHumanSize,
            MaxHumanSize = d.MaxHumanSize, ReactionTime = reactionTime, Areas = areas
        };
    }
}
