using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;

namespace RendaTra;

/// <summary>
/// One figure that a detector editor draws over the frame: a zone (polygon), a size rectangle, a
/// face ellipse or a line. Points are fractions of the frame (0..1); MyShape turns them into the
/// control's units and ConstructorFigure.UpdateRules writes them back.
/// </summary>
public class ShapeRule : INotifyPropertyChanged
{
    private bool _isEditable = true;
    private Point[] _points;

    /// <param name="isPolygon">A closed figure; otherwise a line through the points.</param>
    /// <param name="isRestricted">An axis-aligned rectangle of four points that keeps its shape.</param>
    /// <param name="canBeDeleted">The figure offers its delete command.</param>
    /// <param name="hasMiddlePoints">Each edge gets a middle handle that turns into a new corner when dragged.</param>
    /// <param name="tooltip">With none, "ID + 1. name".</param>
    /// <param name="color">With none, the palette colour of the ID.</param>
    /// <param name="strokeDashMask">WPF dash array text, for example "5 2"; empty for a solid line.</param>
    public ShapeRule(int id, string name, bool isPolygon, bool isRestricted, bool canBeDeleted, Point[] points,
        bool hasMiddlePoints = true, int maxPointCount = 8, int minPointCount = 3, bool isCorrectSurround = false,
        string? tooltip = null, Color? color = null, string strokeDashMask = "")
    {
        ID = id;
        Name = name;
        IsPolygon = isPolygon;
        IsRestricted = isRestricted;
        CanBeDeleted = canBeDeleted;
        _points = points;
        HasMiddlePoints = hasMiddlePoints;
        MaxPointCount = maxPointCount;
        MinPointCount = minPointCount;
        IsCorrectSurround = isCorrectSurround;
        Tooltip = tooltip ?? $"{id + 1}. {name}";
        Color = color ?? MyShape.Palette[Math.Abs(id) % MyShape.Palette.Length];
        StrokeDashMask = strokeDashMask ?? string.Empty;
    }

    public int ID { get; }

    public string Name { get; }

    public bool IsPolygon { get; }

    public bool IsRestricted { get; }

    public bool CanBeDeleted { get; set; }

    public bool HasMiddlePoints { get; }

    public int MaxPointCount { get; }

    public int MinPointCount { get; }

    public bool IsCorrectSurround { get; }

    public bool IsEllipse { get; init; }

    /// <summary>
    /// A line that goes on from another figure's end; never an anchor zone.
    /// </summary>
    public bool ContinueLine { get; init; }

    /// <summary>
    /// The length of a rule line from its first to its last point, in fractions of the frame.
    /// </summary>
    public double GetRuleLIneLength() => (_points[^1] - _points[0]).Length;

    public string Tooltip { get; }

    public Color Color { get; }

    public string StrokeDashMask { get; }

    public int ZIndex { get; set; }

    public LineType LineType { get; set; } = LineType.PolyLine;

    /// <summary>
    /// Width to height that a restricted rectangle keeps while a corner is dragged; null leaves it
    /// free.
    /// </summary>
    public float? AspectRatio { get; set; }

    public ImageSource? BackgroundImageSource { get; set; }

    public double BackgroundImageOpacity { get; set; }

    public Point[] Points
    {
        get => _points;
        set
        {
            _points = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// MyShape makes its points follow this flag.
    /// </summary>
    public bool IsEditable
    {
        get => _isEditable;
        set
        {
            if (_isEditable == value)
                return;
            _isEditable = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// The box around the points, in fractions of the frame.
    /// </summary>
    public Rect GetRestrictedRect()
    {
        var left = Points.Min(p => p.X);
        var top = Points.Min(p => p.Y);
        return new Rect(left, top, Points.Max(p => p.X) - left, Points.Max(p => p.Y) - top);
    }

    public double GetRestrictedWidth() => GetRestrictedRect().Width;

    public double GetRestrictedHeight() => GetRestrictedRect().Height;

    /// <summary>
    /// From the first point to the last: the direction of a vector line.
    /// </summary>
    public Vector GetVector() => Points[^1] - Points[0];

    /// <summary>
    /// Called by ConstructorFigure once the figure has been deleted from its collection.
    /// </summary>
    public virtual void OnDeleted()
    {
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}
