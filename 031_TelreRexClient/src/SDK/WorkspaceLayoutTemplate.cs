namespace TelreRex.Client.SDK;

/// <summary>
/// A layout the workspace editor offers: columns by rows of equal panes.
/// </summary>
public class WorkspaceLayoutTemplate
{
    public WorkspaceLayoutTemplate(int columns, int rows)
    {
        if (columns < 1) throw new ArgumentOutOfRangeException(nameof(columns));
        if (rows < 1) throw new ArgumentOutOfRangeException(nameof(rows));
        Columns = columns;
        Rows = rows;
    }

    /// <summary>
    /// The layouts offered: one pane, two side by side, two one above the other, 2 by 2, 3 by 3.
    /// </summary>
    public static IReadOnlyList<WorkspaceLayoutTemplate> Templates { get; } =
        [new(1, 1), new(2, 1), new(1, 2), new(2, 2), new(3, 3)];

    public int Columns { get; }

    public int Rows { get; }

    /// <summary>
    /// How many widgets the layout holds.
    /// </summary>
    public int EmptyCellsCount => Columns * Rows;

    /// <summary>
    /// A new tree of this layout: rows of equal height, each of equal columns.
    /// </summary>
    public GridSplit GetSplitForWorkspace() => SplitEvenly(Rows, SplitState.HorizontalSplit, () => SplitEvenly(Columns, SplitState.VerticalSplit, GridSplit.CreateUnsplit));

    private static GridSplit SplitEvenly(int count, SplitState splitState, Func<GridSplit> createPart)
    {
        if (count == 1)
            return createPart();

        // The first part takes 1/count, the rest is split again the same way.
        return GridSplit.CreateSplit(splitState, createPart(), SplitEvenly(count - 1, splitState, createPart), 1.0 / count);
    }

    public override string ToString() => $"{Columns}x{Rows}";
}
