using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using TelreRex.UICommon;

namespace TelreRex.Client.SDK;

/// <summary>
/// One cell of a video panel, as saved with the panel: the channel it shows (no marker: an empty
/// cell), the glyphs placed on it, and the digital zoom views and the zoom mode last used.
/// </summary>
[DataContract(Namespace = "")]
public class VideoCell : NotifyObject, IMarked
{
    [DataMember(Name = nameof(ID))]
    private string _id;

    [DataMember(Name = nameof(Marker))]
    private Marker? _marker;

    [DataMember(Name = nameof(Name))]
    private string _name;

    [DataMember(Name = nameof(Glyphs))]
    private ObservableCollection<VideoCellGlyphDescriptor> _glyphs;

    [DataMember(Name = "ZoomViews")]
    private Dictionary<string, double[]> _zoomViews;

    [DataMember(Name = "SelectedZoom")]
    private string? _selectedZoom;

    [DataMember(Name = nameof(NotCreateCameraOverlay))]
    private bool _notCreateCameraOverlay;

    private Dictionary<string, IZoomPosition> _positions = new();
    private ReadOnlyObservableCollection<VideoCellGlyphDescriptor> _readOnlyGlyphs;

    /// <summary>
    /// A cell of the channel with this marker.
    /// </summary>
    public VideoCell(Marker? marker)
        : this(marker, string.Empty, [])
    {
    }

    private VideoCell(Marker? marker, string name, IEnumerable<VideoCellGlyphDescriptor> glyphs)
    {
        _id = Guid.NewGuid().ToString("N");
        _marker = marker;
        _name = name;
        _glyphs = new ObservableCollection<VideoCellGlyphDescriptor>(glyphs);
        _readOnlyGlyphs = new ReadOnlyObservableCollection<VideoCellGlyphDescriptor>(_glyphs);
        _zoomViews = new Dictionary<string, double[]>();
    }

    /// <summary>
    /// An empty cell.
    /// </summary>
    public static VideoCell Empty() => new(null);

    /// <summary>
    /// An empty cell that keeps these glyphs.
    /// </summary>
    public static VideoCell Empty(IEnumerable<VideoCellGlyphDescriptor> glyphs) => new(null, string.Empty, glyphs);

    /// <summary>
    /// A cell of the channel in the place of another: the glyphs and the camera overlay choice stay.
    /// </summary>
    public static VideoCell CreateNewFrom(VideoCell source, IServerChannel channel)
        => new(channel.Marker, channel.Name, source.Glyphs)
        {
            _notCreateCameraOverlay = source.NotCreateCameraOverlay,
        };

    /// <summary>
    /// Unique among the cells; the analytics modules shown on a cell are kept under it.
    /// </summary>
    public string ID => _id;

    public Marker? Marker => _marker;

    /// <summary>
    /// The channel's name, as last seen.
    /// </summary>
    public string Name => _name;

    public ReadOnlyObservableCollection<VideoCellGlyphDescriptor> Glyphs => _readOnlyGlyphs;

    /// <summary>
    /// The cell shows no overlay of the camera's own analytics.
    /// </summary>
    public bool NotCreateCameraOverlay
    {
        get => _notCreateCameraOverlay;
        set => SetProperty(ref _notCreateCameraOverlay, value);
    }

    public void UpdateName(string name)
    {
        _name = name ?? string.Empty;
        OnPropertyChanged(nameof(Name));
    }

    /// <summary>
    /// Adds the glyph unless the cell has it.
    /// </summary>
    public void AddGlyph(VideoCellGlyphDescriptor glyph)
    {
        if (!_glyphs.Contains(glyph))
            _glyphs.Add(glyph);
    }

    public void RemoveGlyph(VideoCellGlyphDescriptor glyph) => _glyphs.Remove(glyph);

    /// <summary>
    /// The view of a zoom mode ("digital_zoom", "fisheye_vptz", "fisheye_pano", "fisheye_pano2"), as
    /// the cell last had it; its changes are kept with the cell.
    /// </summary>
    public IZoomPosition GetPosition(string zoomName)
    {
        if (_positions.TryGetValue(zoomName, out var position))
            return position;

        RectD? view = _zoomViews.TryGetValue(zoomName, out var v) && v.Length == 4 ? new RectD(v[0], v[1], v[2], v[3]) : null;
        position = zoomName switch
        {
            "fisheye_vptz" => view is { } viewRect ? new VirtualPtzPosition(viewRect) : new VirtualPtzPosition(),
            "fisheye_pano2" => view is { } viewRect ? new FisheyeDoublePanoPosition(viewRect) : new FisheyeDoublePanoPosition(),
            _ => view is { } viewRect ? new PanZoomPosition(viewRect) : new PanZoomPosition(),
        };
        position.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(IZoomPosition.View))
            {
                var rect = position.View;
                _zoomViews[zoomName] = [rect.X, rect.Y, rect.Width, rect.Height];
            }
        };
        _positions[zoomName] = position;
        return position;
    }

    /// <summary>
    /// The zoom mode last chosen on the cell; null for none.
    /// </summary>
    public string? GetSelectedZoom() => _selectedZoom;

    public void SetLastActiveZoom(string? zoomName) => _selectedZoom = zoomName;

    [OnDeserialized]
    private void OnDeserialized(StreamingContext context)
    {
        _id ??= Guid.NewGuid().ToString("N");
        _name ??= string.Empty;
        _glyphs ??= [];
        _readOnlyGlyphs = new ReadOnlyObservableCollection<VideoCellGlyphDescriptor>(_glyphs);
        _zoomViews ??= new Dictionary<string, double[]>();
        _positions = new Dictionary<string, IZoomPosition>();
    }
}
