using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Controls;
using System.Windows.Input;
using Config.GUI.Helpers.Wpf;
using RendaTra;
using TelreRex.Analytics.SDK.Http;

namespace ConfigGUI.ViewModel.EditChannelModules.Module;

/// <summary>
/// A detector editor whose zones (polygons) or lines are drawn over the video: the detector's
/// figures become shapes when the page opens, new ones start as a centred square or a horizontal
/// line, and every save writes the drawn shapes back to the detector.
/// </summary>
public abstract class ZonesAnalyticsModuleBase<TView>(AnalyticServiceHttp httpService)
    : AnalyticsModuleBase<TView>(httpService) where TView : UserControl
{
    private ICommand? _addZoneCommand;

    public ICommand AddZoneCommand => _addZoneCommand ??= new CommandHandler(AddZone);

    /// <summary>
    /// Zones are polygons; otherwise each figure is a line.
    /// </summary>
    protected virtual bool IsPolygon => true;

    protected abstract string ZoneName { get; }

    /// <summary>
    /// The detector's figures, in frame coordinates from 0 to 1.
    /// </summary>
    protected abstract IEnumerable<IEnumerable<PointF>> Figures { get; }

    protected abstract void SetFigures(IReadOnlyList<PointF[]> figures);

    protected override void OnParameterInitialized()
    {
        base.OnParameterInitialized();

        var id = 0;
        foreach (var figure in Figures)
            Shapes.Add(CreateShape(id++, figure.Select(p => new System.Windows.Point(p.X, p.Y)).ToArray()));
    }

    private ShapeRule CreateShape(int id, System.Windows.Point[] points)
        => new(id, ZoneName, IsPolygon, false, true, points, minPointCount: IsPolygon ? 3 : 2);

    private void AddZone()
    {
        var id = Shapes.Count == 0 ? 0 : Shapes.Last().ID + 1;
        System.Windows.Point[] points = IsPolygon
            ? [new(0.35, 0.35), new(0.65, 0.35), new(0.65, 0.65), new(0.35, 0.65)]
            : [new(0.25, 0.5), new(0.75, 0.5)];
        Shapes.Add(CreateShape(id, points));
    }

    protected override void ShapesOnRemove(object sender, NotifyCollectionChangedEventArgs e)
        => Shapes.Remove((ShapeRule)e.OldItems![0]!);

    protected override void Apply()
    {
        base.Apply();
        SetFigures(Shapes.Where(s => !s.IsRestricted).Select(s => s.Points.Select(p => p.ToAnalyticsPoint()).ToArray()).ToList());
    }
}
