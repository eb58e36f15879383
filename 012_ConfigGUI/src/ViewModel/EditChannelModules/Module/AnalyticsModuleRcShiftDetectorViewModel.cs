/*
 * Edits a channel's RcShiftDetector settings by presenting its anchor rectangles as editable
 * shapes in the shared Shapes collection. On parameter initialisation the detector's anchors are
 * copied into _shapes and rebuilt as four-corner shapes. On Apply the anchor-type shapes are
 * reduced to bounding boxes and written back to the detector together with AccTime. Collection
 * changes keep the zone-limit flag and deletability of unrestricted polygons in step.
 */
using ConfigGUI.View.EditChannelModules.Module;
using Config.GUI.Helpers.Wpf;
using TelreRex.Analytics.SDK.Http;
using RendaTra;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using TelreRex.Analytics.SDK;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Drawing;
using Point = System.Windows.Point;

namespace ConfigGUI.ViewModel.EditChannelModules.Module;

public class AnalyticsModuleRcShiftDetectorViewModel : AnalyticsModuleBase<AnalyticsModuleRcShiftDetectorView>
{
    private int _accTime;
    private ObservableCollection<RectangleF> _anchors;
    
    private bool _isMaxZoneCount;
    private IReadOnlyList<AnchorRectangle> _shapes;
    /// <summary>
    /// Upper bound for anchor zones; IsMaxZoneCount turns true once this many anchor polygons
    /// exist.
    /// </summary>
    private readonly int _maxZoneCount = 8;
    
    /// <summary>
    /// Looked up on every access with First, so it throws if the channel has no RcShiftDetector
    /// entry.
    /// </summary>
    public override RcShiftDetectorSettings Detector => (RcShiftDetectorSettings)ChannelInfo.AnalyticsChannel.Analytics.Detectors
        .First(d => d.Key == AnalyticsDetectorType.RcShiftDetector).Value;

    public int AccTime
    {
        get => _accTime;
        set => RaisePropertyChanged(ref _accTime, value);
    }

    public ObservableCollection<RectangleF> Anchors
    {
        get => _anchors;
        set => RaisePropertyChanged(ref _anchors, value);
    }

    public bool IsMaxZoneCount
    {
        get => _isMaxZoneCount;
        set => RaisePropertyChanged(ref _isMaxZoneCount, value);
    }

    public ICommand AddZoneCommand { get; }
    public ICommand UpdateAnchorsCommand {get;}

    public AnalyticsModuleRcShiftDetectorViewModel(AnalyticServiceHttp httpService) : base(httpService)
    {
        AddZoneCommand = new CommandHandler(AddZone);
        UpdateAnchorsCommand = new CommandHandler(ResetAnchorsVectors);
        // Shapes comes from the base class; the subscription keeps IsMaxZoneCount and deletability
        // current.
        Shapes.CollectionChanged += ShapesOnCollectionChanged;
    }

    private async void ResetAnchorsVectors()
    {
        await ResetAnchorsVectors(ChannelInfo.AnalyticsChannel.Index);
    }

    protected override void ShapesOnRemove(object sender, NotifyCollectionChangedEventArgs e)
    {
        Shapes.Remove((ShapeRule)e.OldItems[0]);
    }

    protected override void ShapesOnCollectionChanged(object a, NotifyCollectionChangedEventArgs __)
    {
        // Counts only shapes passing IsAnchorPolygon, so other shapes never use up the eight-zone
        // limit.
        IsMaxZoneCount = Shapes.Count(IsAnchorPolygon) >= _maxZoneCount;

        foreach (var shapeRule in Shapes.Where(sh => !sh.IsRestricted && sh.IsPolygon))
            shapeRule.CanBeDeleted = true;
    }
    
    private void AddZone()
    {
        const double size = 0.3;
        // (1.0 - 0.3) / 2 = 0.35, so the square spans 0.35 to 0.65 on both axes and sits centred.
        const double posDelta = (1.0 - size) / 2;
        
        // New ID is the last shape's ID plus one, or 0 for an empty collection; IDs of earlier
        // shapes are not checked.
        int id = Shapes.Count == 0 ? 0 : Shapes.Last().ID + 1;

        var shape = new ShapeRule(id, "Область сравнения", true, true, true, [
            new Point(posDelta, posDelta),
            new Point(posDelta + size, posDelta),
            new Point(posDelta + size, posDelta + size),
            new Point(posDelta, posDelta + size)
        ]){ZIndex = Shapes.Count};
        
        Shapes.Add(shape);

        // Applying at once writes the new zone into Detector.Anchors.
        Apply();
    }

    protected override void OnParameterInitialized()
    {
        // Base setup runs first; the detector's anchors are snapshotted before shapes are built
        // from them.
        base.OnParameterInitialized();
        _shapes = Detector.Anchors.ToList();
        AccTime = Detector.AccTime;
        InitDetectorSettings();
    }

    protected override void InitDetectorSettings()
    {
        foreach (var anchor in _shapes)
        {
            var points = new List<Point>();
            float x = anchor.X;
            float y = anchor.Y;
            float x1 = anchor.Width;
            float y1 = anchor.Height;

            // Width and Height are read as the far corner, matching ConvertShapes, which passes
            // max X and max Y in those positions.
            points.Add(new Point(x, y));
            points.Add(new Point(x, y1));
            points.Add(new Point(x1, y1));
            points.Add(new Point(x1, y));
            
            var shape = new ShapeRule(anchor.ID, "Область сравнения", true, true, true, points.ToArray()) { ZIndex = Shapes.Count };
            Shapes.Add(shape);
        }
    }

    protected override void OnPropertyChanged(string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        switch (propertyName)
        {
            case nameof(AccTime):
                // AccTime reaches the detector on each change, not only on Apply.
                Detector.AccTime = AccTime;
                break;
        }
    }

    protected override void Apply()
    {
        base.Apply();
        // Without a constructor figure the detector keeps its previous anchors and AccTime.
        if(_constructorFigure == null) return;

        _shapes = ConvertShapes(Shapes);
        Detector.Anchors = _shapes.ToList();
        Detector.AccTime = AccTime;
    }
    
    /// <summary>
    /// Конвертировать фигуры в прямоугольники
    /// </summary>
    /// <param name="shapes">Фигуры</param>
    /// <returns>Специальные прямоугольники для якорей</returns>
    private IReadOnlyList<AnchorRectangle> ConvertShapes(IReadOnlyList<ShapeRule> shapes)
    {
        List<AnchorRectangle> results = [];

        foreach (var shape in shapes.Where(IsAnchorPolygon))
        {
            // Bounding box of the points: corners (0.35,0.35), (0.65,0.35), (0.65,0.65),
            // (0.35,0.65) give x 0.35, y 0.35, x1 0.65, y1 0.65.
            double x = shape.Points.MinBy(x => x.X).X;
            double y = shape.Points.MinBy(x => x.Y).Y;
            double x1 = shape.Points.MaxBy(x => x.X).X;
            double y1 = shape.Points.MaxBy(x => x.Y).Y;
            results.Add(new AnchorRectangle(shape.ID, (float)x, (float)y, (float)x1, (float)y1));
        }

        IReadOnlyList<AnchorRectangle> converted = results;
        return converted;
    }

    private bool IsAnchorPolygon(ShapeRule sh)
    {
        // A shape counts as an anchor only if restricted, a deletable polygon, with no line
        // continuation and no middle points.
        return sh is { IsRestricted: true, IsPolygon: true, CanBeDeleted: true, ContinueLine: false, HasMiddlePoints: false };
    }
}
