/*
 * Models a width by height layout in which neighbouring positions can be merged into rectangular
 * groups, each shown as one cell. A raw matrix stores 0 for a stand-alone position and a positive
 * group id otherwise. Update rebuilds Cells from that matrix, with one entry per stand-alone
 * position or group in row-major order, and rebuilds Rectangles with their normalised bounds.
 * Public edits change the matrix, rebuild through Update and return indices into Cells that show
 * which entries were absorbed, split off or added. Data contract serialization stores only the
 * size and a flattened copy of the matrix and rebuilds everything else on load.
 */
using System.Runtime.Serialization;
using TelreRex.UICommon;

namespace TelreRex.Client.SDK;

[DataContract(Namespace = "")]
public class CellGrid : NotifyObject
{
    /// <summary>
    /// These are serialized under the property names, so the stored form holds width, height and
    /// the flattened matrix but no cell objects.
    /// </summary>
    [DataMember(Name = nameof(GridWidth))]
    private int _gridWidth;
    [DataMember(Name = nameof(GridHeight))]
    private int _gridHeight;

    [DataMember(Name = nameof(Cells))]
    private int[] _cellsArray;

    /// <summary>
    /// Indexed [row, column]; 0 marks a position in no group, and every position of one merged cell
    /// holds the same positive group id.
    /// </summary>
    private int[,] RawCells { get; set; }

    private IReadOnlyList<GridCell> _cells;
    /// <summary>
    /// Update replaces this with a new list each time; IndexOfCell matches by reference, so a
    /// GridCell taken from an earlier list is not found in a later one.
    /// </summary>
    public IReadOnlyList<GridCell> Cells
    {
        get => _cells;
        private set => SetProperty(ref _cells, value);
    }

    private IReadOnlyList<RectD> _rectangles;
    /// <summary>
    /// Holds one normalised rectangle per entry of Cells, in the same order.
    /// </summary>
    public IReadOnlyList<RectD> Rectangles
    {
        get => _rectangles;
        private set => SetProperty(ref _rectangles, value);
    }

    public int GridWidth
    {
        get => _gridWidth;
        private set => SetProperty(ref _gridWidth, value);
    }

    public int GridHeight
    {
        get => _gridHeight;
        private set => SetProperty(ref _gridHeight, value);
    }

    /// <summary>
    /// Counts matrix positions, width times height, not entries of Cells; a 2 by 2 grid with all
    /// four positions merged still reports 4.
    /// </summary>
    public int CellCount => RawCells.Length;

    /// <summary>
    /// Starts with every position ungrouped, so Cells holds width times height single cells, e.g. 6
    /// for a 3 by 2 grid.
    /// </summary>
    public CellGrid(int gridWidth, int gridHeight)
    {
        GridWidth = gridWidth;
        GridHeight = gridHeight;
        RawCells = new int[gridHeight, gridWidth];
        Update();
    }

    /// <summary>
    /// Looks the cell up by reference in the current Cells list and returns -1 when it is absent.
    /// </summary>
    private int IndexOfCell(GridCell cell)
    {
        if (Cells is List<GridCell> cellList)
            return cellList.IndexOf(cell);
        if (Cells is GridCell[] cellArray)
            return Array.IndexOf(cellArray, cell);

        return -1;
    }


    /// <summary>
    /// Dissolves the cell's group into single positions and returns the Cells indices of the new
    /// single cells inside the group's former bounds, minus the index the grouped cell had before
    /// the split; an ungrouped cell gives an empty list.
    /// </summary>
    public List<int> BreakGroupCell(GridCell cell)
    {
        var list = new List<int>();
        if (cell.Group == 0)
            return list;

        // The index has to be taken before Update replaces Cells, because the old cell object is
        // not found in the new list.
        var cellIndex = IndexOfCell(cell);
        var rowIndex = cell.Top;
        var bottom = cell.Bottom;
        var columnIndex = cell.Left;
        var right = cell.Right;

        // Clears every position holding the group id, wherever it lies in the matrix.
        for (int rowidx = 0; rowidx < GridHeight; rowidx++)
        {
            for (int colidx = 0; colidx < GridWidth; colidx++)
            {
                if (RawCells[rowidx, colidx] == cell.Group)
                    RawCells[rowidx, colidx] = 0; // empty
            }
        }

        Update();

        // collect new cells of row/column window
        while (rowIndex < bottom + 1)
        {
            columnIndex = cell.Left;
            while (columnIndex < right + 1)
            {
                // After Update each position in the old bounds is a single cell found by its
                // top-left; e.g. a 2 by 2 group at (0,0) in an otherwise ungrouped 3 by 3 grid
                // yields 0, 1, 3, 4, and then 0 is removed.
                var c = Cells.FirstOrDefault(c => c.RowIndex == rowIndex && c.ColumnIndex == columnIndex);
                if (c != null)
                    list.Add(IndexOfCell(c));
                columnIndex++;
            }
            rowIndex++;
        }

        if (list.Contains(cellIndex))
            list.Remove(cellIndex);

        return list;
    }

    /// <summary>
    /// Grows the cell by one column to the left or right across every row its group occupies on
    /// that edge and returns the pre-rebuild Cells indices of the cells absorbed; the target column
    /// is written without checking its contents, which CanCombineLeft and CanCombineRight test.
    /// </summary>
    public List<int> CombineCellHorizontally(GridCell cell, bool toLeft)
    {
        // The fresh id is assigned before the edge test, so it is set even when the method returns
        // early.
        SetCellNewGroup(cell);

        var edge = 0;
        var cellsList = new List<int>();
        if (toLeft)
        {
            edge = cell.Left;
            if (edge == 0) // nobody on the left edge
                return cellsList;
        }
        else
        {
            edge = cell.Right;
            if (edge == GridWidth - 1) // nobody on the right edge
                return cellsList;
        }
        // Example: for an ungrouped cell at (1,1) in an otherwise ungrouped 3 by 3 grid with
        // toLeft, the cell gets group 1, edge is 1 and the new edge is 0; (1,0) becomes 1 and its
        // old index 3 is returned, so after Update the group is one cell at (1,0) with width 2.
        cellsList = toLeft ? CombineHorizontal(cell, edge, edge - 1) : CombineHorizontal(cell, edge, edge + 1);
        // The rebuild happens only when at least one absorbed cell entry was found.
        if (cellsList.Count > 0)
            Update();

        return cellsList;
    }

    /// <summary>
    /// Vertical counterpart of CombineCellHorizontally: grows the group by one row upward or
    /// downward and returns the absorbed cells' pre-rebuild indices.
    /// </summary>
    public List<int> CombineCellVertically(GridCell cell, bool toTop)
    {
        SetCellNewGroup(cell);

        var edge = 0;
        var cellsList = new List<int>();
        if (toTop)
        {
            edge = cell.Top;
            if (edge == 0) // nobody on top edge
                return cellsList;
        }
        else
        {
            edge = cell.Bottom;
            if (edge == GridHeight - 1) // nobody on the bottom edge
                return cellsList;
        }
        cellsList = toTop ? CombineVertical(cell, edge, edge - 1) : CombineVertical(cell, edge, edge + 1);
        if (cellsList.Count > 0)
            Update();

        return cellsList;
    }

    /// <summary>
    /// Tagging only the top-left position covers the whole cell, because an ungrouped cell is
    /// always 1 by 1; the GridCell is updated too, since the merge helpers compare against its
    /// Group.
    /// </summary>
    private void SetCellNewGroup(GridCell cell)
    {
        if (cell.Group == 0)
        {
            var newGroupIndex = GetNewGroupIndex();
            RawCells[cell.RowIndex, cell.ColumnIndex] = newGroupIndex;
            cell.Group = newGroupIndex;
        }
    }

    /// <summary>
    /// The next id is one above the largest id in the matrix, e.g. 3 when ids 1 and 2 exist; a
    /// freed id is reused only if it was the largest.
    /// </summary>
    private int GetNewGroupIndex()
    {
        int max = 0;
        for (int i = RawCells.GetLowerBound(0); i <= RawCells.GetUpperBound(0); ++i)
            for (int j = RawCells.GetLowerBound(1); j <= RawCells.GetUpperBound(1); ++j)
            {
                var cell = RawCells[i, j];
                max = Math.Max(max, cell);
            }
        return max + 1;
    }

    /// <summary>
    /// The new bottom row is filled with zeros, which adds one single cell per column.
    /// </summary>
    public void AddRow()
    {
        ResizeRawCells(GridHeight + 1, GridWidth);
    }

    /// <summary>
    /// Read after the rebuild, these are the entries whose top-left lies in the new all-zero last
    /// column, that is, the added single cells.
    /// </summary>
    public IReadOnlyList<int> AddColumn()
    {
        ResizeRawCells(GridHeight, GridWidth + 1);
        return Cells.Where(c => c.ColumnIndex == GridWidth - 1).Select(IndexOfCell).ToList();
    }

    /// <summary>
    /// Removes the bottom row and returns the pre-removal indices of entries whose top-left was in
    /// that row; groups reaching into it from above are cropped but not reported.
    /// </summary>
    public IReadOnlyList<int> DeleteRow()
    {
        if (GridHeight == 1) // Prohibited! There is always at least one cell
            return Array.Empty<int>();

        // Indices are collected before resizing, because ResizeRawCells rebuilds Cells and the old
        // entries would no longer be found.
        var affected = Cells.Where(c => c.RowIndex == GridHeight - 1).ToList().Select(IndexOfCell).ToList();

        ResizeRawCells(GridHeight - 1, GridWidth);
        return affected;
    }

    /// <summary>
    /// Column version of DeleteRow, with the same one-column minimum.
    /// </summary>
    public IReadOnlyList<int> DeleteColumn()
    {
        if (GridWidth == 1) // Prohibited! There is always at least one cell
            return Array.Empty<int>();

        var affected = Cells.Where(c => c.ColumnIndex == GridWidth - 1).ToList().Select(IndexOfCell).ToList();

        ResizeRawCells(GridHeight, GridWidth - 1);
        return affected;
    }

    /// <summary>
    /// True only when a row exists above and every position over the cell's full width there is
    /// ungrouped.
    /// </summary>
    public bool CanCombineUp(GridCell cell)
    {
        if (cell.RowIndex == 0) // top of grid
            return false;

        var index = cell.Left;
        int lastIndex = cell.Right;

        for (int colidx = index; colidx < lastIndex + 1; colidx++)
        {
            if (RawCells[cell.RowIndex - 1, colidx] > 0)
                return false; // the cell above belongs to a group
        }
        return true;
    }

    /// <summary>
    /// Tests the row below the cell's bottom edge across its full width.
    /// </summary>
    public bool CanCombineDown(GridCell cell)
    {
        var index = cell.Bottom;
        if (index == GridHeight - 1) // bottom of grid
            return false;

        var firstIndex = cell.Left;
        int lastIndex = cell.Right;

        for (int colidx = firstIndex; colidx < lastIndex + 1; colidx++)
        {
            if (RawCells[index + 1, colidx] > 0)
                return false; // the cell below belongs to a group
        }
        return true;
    }

    /// <summary>
    /// Tests the column left of the cell across every row it spans.
    /// </summary>
    public bool CanCombineLeft(GridCell cell)
    {
        if (cell.ColumnIndex == 0) // left edge of grid
            return false;

        var index = cell.Top;
        int lastIndex = cell.Bottom;

        for (int rowidx = index; rowidx < lastIndex + 1; rowidx++)
        {
            if (RawCells[rowidx, cell.ColumnIndex - 1] > 0)
                return false; // the cell on the left belongs to a group
        }
        return true;
    }

    /// <summary>
    /// Tests the column just past the cell's right edge across every row it spans.
    /// </summary>
    public bool CanCombineRight(GridCell cell)
    {
        var index = cell.Right;
        if (index == GridWidth - 1) // right edge of grid
            return false;

        var firstIndex = cell.Top;
        int lastIndex = cell.Bottom;

        for (int rowidx = firstIndex; rowidx < lastIndex + 1; rowidx++)
        {
            if (RawCells[rowidx, index + 1] > 0)
                return false; // the cell on the right belongs to a group
        }
        return true;
    }


    // create list of cells (by group), size them by group
    // then create cells rectangles from its positions and sizes
    private void Update()
    {
        var cellsList = CreateCells();
        ResizeCells(cellsList);

        // Cells is replaced before the rectangles are built, because RecreateRectangles reads
        // Cells.
        Cells = new List<GridCell>(cellsList);
        RecreateRectangles();
    }

    /// <summary>
    /// Scans in row-major order and emits one entry for each ungrouped position and one for each
    /// group at its first position met, which is the top-left of a rectangular group; entry order
    /// therefore follows top-left positions in reading order.
    /// </summary>
    private IReadOnlyList<GridCell> CreateCells()
    {
        var list = new List<GridCell>();
        bool isEmpty = false;
        var ids = new List<int>();
        for (int rowidx = 0; rowidx < GridHeight; rowidx++)
        {
            for (int colidx = 0; colidx < GridWidth; colidx++)
            {
                var cellId = RawCells[rowidx, colidx];
                if (cellId == 0)
                {
                    isEmpty = true;
                }
                else
                {
                    if (!ids.Contains(cellId))
                    {
                        ids.Add(cellId);
                        isEmpty = true;
                    }
                }
                if (isEmpty)
                {
                    var cell = new GridCell { RowIndex = rowidx, ColumnIndex = colidx, Group = cellId };
                    list.Add(cell);
                }
                // The flag is reset at each position, so later positions of a group that was
                // already seen add nothing.
                isEmpty = false;
            }
        }
        return list;
    }

    private void RecreateRectangles()
    {
        var list = Cells.Select(c => c.GetRect());
        Rectangles = new List<RectD>(list);
    }

    // returns TopRow + LeftColumn + BottomRow + RightColumn
    private (int, int, int, int) GetGroupBoundaries(int group)
    {
        int top = -1; // search of the top row index of the Group
        int left = -1;// the same about the columns
        int bottom = -1;
        int right = -1;

        // Group 0 returns all -1, which ResizeCells turns into width and height 1.
        if (group == 0)
            return new(top, left, bottom, right);


        for (int rowidx = 0; rowidx < GridHeight; rowidx++)
        {
            for (int colidx = 0; colidx < GridWidth; colidx++)
            {
                // Top and left come from the first match and bottom and right from the last match
                // in row-major order, which give the true bounds for a rectangular group; a 2 by 2
                // group at rows 1-2, columns 0-1 gives (1,0,2,1).
                if (RawCells[rowidx, colidx] == group)
                {
                    if (top == -1 && left == -1)
                    {
                        top = rowidx;
                        left = colidx; // fixed positions of top+left
                    }
                    // this is a new last fixation row/column of the group
                    bottom = rowidx;
                    right = colidx;
                }
            }
        }

        return new(top, left, bottom, right);
    }

    // group columns size to cells rectangles
    private void ResizeCells(IReadOnlyList<GridCell> cellsList)
    {
        foreach (var cell in cellsList)
        {
            var (top, left, bottom, right) = GetGroupBoundaries(cell.Group);
            cell.GridHeight = GridHeight;
            cell.GridWidth = GridWidth;
            // Example: bounds (1,0,2,1) give width 2 and height 2; the grid size is copied in so
            // GetRect can normalise.
            cell.Width = right - left + 1;
            cell.Height = bottom - top + 1;
        }
    }

    /// <summary>
    /// For each row whose edge column holds the group id, writes the id into the same row of the
    /// new edge column; the returned indices refer to Cells as it was before the caller's Update.
    /// </summary>
    private List<int> CombineHorizontal(GridCell cell, int edge, int newEdge)
    {
        var list = new List<int>();
        for (int rowidx = 0; rowidx < GridHeight; rowidx++)
        {
            if (RawCells[rowidx, edge] == cell.Group) // cell to combine is on the edge we anchored
            {
                RawCells[rowidx, newEdge] = cell.Group;
                if (Cells.FirstOrDefault(c => c.RowIndex == rowidx && c.ColumnIndex == newEdge) is GridCell c)
                    list.Add(IndexOfCell(c));
            }
        }
        return list;
    }

    /// <summary>
    /// Mirror of CombineHorizontal that walks columns along the edge row.
    /// </summary>
    private List<int> CombineVertical(GridCell cell, int edge, int newEdge)
    {
        var list = new List<int>();

        for (int columnidx = 0; columnidx < GridWidth; columnidx++)
        {
            if (RawCells[edge, columnidx] == cell.Group)
            {
                RawCells[newEdge, columnidx] = cell.Group;
                if (Cells.FirstOrDefault(c => c.RowIndex == newEdge && c.ColumnIndex == columnidx) is GridCell c)
                    list.Add(IndexOfCell(c));
            }
        }
        return list;
    }

    /// <summary>
    /// Copies the overlap of the old and new sizes, leaving added rows or columns at 0 and dropping
    /// the ones cut off.
    /// </summary>
    private void ResizeRawCells(int newHeight, int newWidth)
    {
        var newCells = new int[newHeight, newWidth];
        int height = newHeight < GridHeight ? newHeight : GridHeight;
        int width = newWidth < GridWidth ? newWidth : GridWidth;

        for (int rowidx = 0; rowidx < height; rowidx++)
        {
            for (int colidx = 0; colidx < width; colidx++)
            {
                newCells[rowidx, colidx] = RawCells[rowidx, colidx];
            }
        }
        // Sizes are set first because ClearOneCellGroups and Update loop over GridHeight and
        // GridWidth.
        GridHeight = newHeight;
        GridWidth = newWidth;
        RawCells = newCells; // after size set
        ClearOneCellGroups();
        Update();
    }

    /// <summary>
    /// After cropping, ids that remain at exactly one position are reset to 0; e.g. a group
    /// spanning two rows that loses its bottom row becomes an ordinary cell.
    /// </summary>
    private void ClearOneCellGroups()
    {
        var groupsCounter = new Dictionary<int, int>();

        foreach (var cell in RawCells)
        {
            if (cell != 0) // discharding
            {
                if (groupsCounter.Keys.Contains(cell))
                    groupsCounter[cell]++;
                else
                    groupsCounter.Add(cell, 1);
            }
        }
        var toClear = groupsCounter.Where(g => g.Value == 1).Select(g => g.Key).ToList();
        for (int rowidx = 0; rowidx < GridHeight; rowidx++)
        {
            for (int colidx = 0; colidx < GridWidth; colidx++)
            {
                if (toClear.Contains(RawCells[rowidx, colidx]))
                    RawCells[rowidx, colidx] = 0;
            }
        }
    }

    /// <summary>
    /// The data contract serializer does not run the constructor, so the matrix, Cells and
    /// Rectangles are rebuilt here from the stored fields.
    /// </summary>
    [OnDeserialized]
    private void OnDeserialized(StreamingContext context)
    {
        RawCells = UnflattenCells(_cellsArray, _gridWidth, _gridHeight);
        Cells = new List<GridCell>();
        Rectangles = new List<RectD>();
        Update();
    }

    /// <summary>
    /// Refreshes the flattened copy just before writing, since edits only change the matrix.
    /// </summary>
    [OnSerializing]
    private void OnSerializing(StreamingContext context)
    {
        _cellsArray = FlattenArray(RawCells);
    }

    /// <summary>
    /// Flattens in row-major order: position (r, c) goes to r times width plus c, e.g. (1,2) in a
    /// 3-wide grid lands at 5.
    /// </summary>
    private int[] FlattenArray(int[,] unflatten)
    {
        var flatten = new int[_gridWidth * _gridHeight];
        int flatIdx = 0;
        for (int rowidx = 0; rowidx < _gridHeight; rowidx++)
        {
            for (int colidx = 0; colidx < _gridWidth; colidx++)
            {
                flatten[flatIdx] = unflatten[rowidx, colidx];
                flatIdx++;
            }
        }
        return flatten;
    }

    /// <summary>
    /// Inverse of FlattenArray; the loop bounds come from the deserialized size fields, which are
    /// the same values passed as width and height.
    /// </summary>
    private int[,] UnflattenCells(int[] flattenedCells, int width, int height)
    {
        var result = new int[height, width];
        int flatIdx = 0;
        for (int rowidx = 0; rowidx < _gridHeight; rowidx++)
        {
            for (int colidx = 0; colidx < _gridWidth; colidx++)
            {
                result[rowidx, colidx] = flattenedCells[flatIdx];
                flatIdx++;
            }
        }
        return result;
    }

    /// <summary>
    /// Copies the matrix into a new grid and rebuilds it, so the copy shares no matrix or cell
    /// objects with this one.
    /// </summary>
    public CellGrid Clone()
    {
        var target = new CellGrid(GridWidth, GridHeight);
        for (int rowidx = 0; rowidx < GridHeight; rowidx++)
        {
            for (int colidx = 0; colidx < GridWidth; colidx++)
            {
                target.RawCells[rowidx, colidx] = RawCells[rowidx, colidx];
            }
        }
        target.Update();
        return target;
    }
}
