using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace TelreRex.Client.SDK;

/// <summary>
/// A layout of video cells (a view): its grid (CellGrid) and one VideoCell for each of the grid's
/// cells, at the same index. Changing the grid (combining cells, breaking a group, adding or
/// removing a row or a column) keeps every remaining cell on its place: cells that disappear are
/// dropped, new ones start empty.
/// </summary>
[DataContract(Namespace = "")]
public class VideoPanel : NotifyObject
{
    [DataMember(Name = nameof(ID))]
    private string _id;

    [DataMember(Name = nameof(Name))]
    private string _name;

    [DataMember(Name = nameof(Cells))]
    private ObservableCollection<VideoCell> _cells;

    [DataMember(Name = nameof(CellGrid))]
    private CellGrid _cellGrid;

    [DataMember(Name = nameof(Hierarchy))]
    private string[] _hierarchyPath;

    private bool _isSubscribed;

    public VideoPanel(string name, IEnumerable<VideoCell> cells, CellGrid cellGrid)
    {
        _id = Guid.NewGuid().ToString("N");
        _name = name ?? string.Empty;
        _cellGrid = cellGrid ?? throw new ArgumentNullException(nameof(cellGrid));
        _cells = new ObservableCollection<VideoCell>(cells ?? []);
        _hierarchyPath = [];
    }

    /// <summary>
    /// Raised, while subscribed, when a cell or the grid changes.
    /// </summary>
    public event EventHandler? CellsModified;

    public string ID => _id;

    public string Name
    {
        get => _name;
        set => SetProperty(ref _name, value);
    }

    /// <summary>
    /// The folders the view lies in.
    /// </summary>
    public Hierarchy Hierarchy
    {
        get => new(_hierarchyPath);
        set
        {
            _hierarchyPath = (value?.Path ?? []).ToArray();
            OnPropertyChanged();
        }
    }

    public ObservableCollection<VideoCell> Cells => _cells;

    public CellGrid CellGrid
    {
        get => _cellGrid;
        private set => SetProperty(ref _cellGrid, value);
    }

    /// <summary>
    /// Shows the channel in the first empty cell, whose index it gives; false when no cell is empty.
    /// </summary>
    public bool InsertCell(IServerChannel channel, out int index)
    {
        index = IndexOfEmptyCell(0);
        if (index < 0)
            return false;

        Cells[index] = VideoCell.CreateNewFrom(Cells[index], channel);
        return true;
    }

    /// <summary>
    /// Shows the channels in the empty cells, in order, as many as fit; insertedIndex is the cell of
    /// the first (-1 when none fits).
    /// </summary>
    public int InsertCells(IReadOnlyList<IServerChannel> channels, out int insertedIndex)
    {
        insertedIndex = -1;
        var count = 0;
        var from = 0;
        foreach (var channel in channels)
        {
            var index = IndexOfEmptyCell(from);
            if (index < 0)
                break;

            Cells[index] = VideoCell.CreateNewFrom(Cells[index], channel);
            if (insertedIndex < 0)
                insertedIndex = index;
            from = index + 1;
            count++;
        }

        return count;
    }

    /// <summary>
    /// Joins the cell with its neighbours on the left or right; the index of the joined cell.
    /// </summary>
    public int CombineCellHorizontally(int index, bool toLeft)
    {
        var gridCell = CellGrid.Cells[index];
        return ChangeGrid(() => CellGrid.CombineCellHorizontally(gridCell, toLeft), Cells[index]);
    }

    /// <summary>
    /// Joins the cell with its neighbours above or below; the index of the joined cell.
    /// </summary>
    public int CombineCellVertically(int index, bool toTop)
    {
        var gridCell = CellGrid.Cells[index];
        return ChangeGrid(() => CellGrid.CombineCellVertically(gridCell, toTop), Cells[index]);
    }

    /// <summary>
    /// Breaks the joined cell back into single cells; the first keeps the channel.
    /// </summary>
    public void RemoveGroup(int index)
    {
        var gridCell = CellGrid.Cells[index];
        ChangeGrid(() => CellGrid.BreakGroupCell(gridCell), Cells[index]);
    }

    public void AddGridRow() => ChangeGrid(() => CellGrid.AddRow(), null);

    public void RemoveGridRow() => ChangeGrid(() => CellGrid.DeleteRow(), null);

    public void AddGridColumn() => ChangeGrid(() => CellGrid.AddColumn(), null);

    public void RemoveGridColumn() => ChangeGrid(() => CellGrid.DeleteColumn(), null);

    /// <summary>
    /// Empties every cell; the glyphs stay.
    /// </summary>
    public void Clear()
    {
        for (var i = 0; i < Cells.Count; i++)
        {
            if (Cells[i].Marker != null)
                Cells[i] = VideoCell.Empty(Cells[i].Glyphs);
        }
    }

    /// <summary>
    /// A copy under a new ID: the same grid and cells.
    /// </summary>
    public VideoPanel Clone()
        => new(Name, Cells.ToArray(), CellGrid.Clone()) { _hierarchyPath = _hierarchyPath.ToArray() };

    /// <summary>
    /// Takes the grid and cells of another view (restoring a copy taken before editing).
    /// </summary>
    public void CopyFrom(VideoPanel other)
    {
        CellGrid = other.CellGrid.Clone();
        var cells = other.Cells.ToArray();
        while (Cells.Count > cells.Length)
            Cells.RemoveAt(Cells.Count - 1);
        for (var i = 0; i < cells.Length; i++)
        {
            if (i < Cells.Count)
            {
                if (!ReferenceEquals(Cells[i], cells[i]))
                    Cells[i] = cells[i];
            }
            else
            {
                Cells.Add(cells[i]);
            }
        }
    }

    /// <summary>
    /// Starts raising CellsModified.
    /// </summary>
    public void Subscribe()
    {
        if (_isSubscribed)
            return;

        _isSubscribed = true;
        Cells.CollectionChanged += Cells_CollectionChanged;
        PropertyChanged += Panel_PropertyChanged;
    }

    public void Unsubscribe()
    {
        if (!_isSubscribed)
            return;

        _isSubscribed = false;
        Cells.CollectionChanged -= Cells_CollectionChanged;
        PropertyChanged -= Panel_PropertyChanged;
    }

    public bool IsMatch(VideoPanel other) => other != null && other.ID == ID;

    public override string ToString() => Name;

    private int IndexOfEmptyCell(int from)
    {
        for (var i = from; i < Cells.Count; i++)
        {
            if (Cells[i].Marker == null)
                return i;
        }

        return -1;
    }

    /// <summary>
    /// Changes the grid, then puts the cells on the grid's new order: each cell stays at its
    /// top-left place (the kept cell moves to the top-left of its joined cell), cells whose place is
    /// gone are dropped, new places get empty cells. The kept cell's new index.
    /// </summary>
    private int ChangeGrid(Action change, VideoCell? keptCell)
    {
        var keptGroup = keptCell == null ? 0 : CellGrid.Cells[Cells.IndexOf(keptCell)].Group;
        var places = new Dictionary<(int Row, int Column), VideoCell>();
        for (var i = 0; i < Cells.Count && i < CellGrid.Cells.Count; i++)
        {
            var gridCell = CellGrid.Cells[i];
            places[(gridCell.RowIndex, gridCell.ColumnIndex)] = Cells[i];
        }

        change();

        if (keptCell != null)
        {
            var keptIndex = Cells.IndexOf(keptCell);
            var oldPlace = places.First(p => ReferenceEquals(p.Value, keptCell)).Key;
            var group = keptGroup != 0 ? keptGroup : CellGrid.Cells.FirstOrDefault(c => c.RowIndex == oldPlace.Row && c.ColumnIndex == oldPlace.Column)?.Group ?? 0;
            var newPlace = CellGrid.Cells.FirstOrDefault(c => group != 0 && c.Group == group)
                           ?? CellGrid.Cells.FirstOrDefault(c => c.Top <= oldPlace.Row && oldPlace.Row <= c.Bottom && c.Left <= oldPlace.Column && oldPlace.Column <= c.Right);
            if (newPlace != null && keptIndex >= 0)
            {
                places.Remove(oldPlace);
                places.Remove((newPlace.RowIndex, newPlace.ColumnIndex));
                places[(newPlace.RowIndex, newPlace.ColumnIndex)] = keptCell;
            }
        }

        var target = CellGrid.Cells
            .Select(c => places.TryGetValue((c.RowIndex, c.ColumnIndex), out var cell) ? cell : VideoCell.Empty())
            .ToList();
        ApplyCells(target);
        OnPropertyChanged(nameof(CellGrid));
        return keptCell == null ? -1 : Cells.IndexOf(keptCell);
    }

    /// <summary>
    /// Makes Cells equal to the target by removing, moving and inserting, so that cells that stay
    /// keep their objects.
    /// </summary>
    private void ApplyCells(IReadOnlyList<VideoCell> target)
    {
        for (var i = Cells.Count - 1; i >= 0; i--)
        {
            if (!target.Contains(Cells[i]))
                Cells.RemoveAt(i);
        }

        for (var i = 0; i < target.Count; i++)
        {
            var current = Cells.IndexOf(target[i]);
            if (current < 0)
                Cells.Insert(i, target[i]);
            else if (current != i)
                Cells.Move(current, i);
        }
    }

    private void Cells_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e) => OnCellsModified();

    private void Panel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(CellGrid))
            OnCellsModified();
    }

    private void OnCellsModified() => CellsModified?.Invoke(this, EventArgs.Empty);

    [OnDeserialized]
    private void OnDeserialized(StreamingContext context)
    {
        _id ??= Guid.NewGuid().ToString("N");
        _name ??= string.Empty;
        _cells ??= [];
        _hierarchyPath ??= [];
        _cellGrid ??= new CellGrid(1, 1);
        while (_cells.Count < _cellGrid.Cells.Count)
            _cells.Add(VideoCell.Empty());
    }
}
