/*
 * Describes one single or merged cell of a CellGrid by its top-left position, group id, span and
 * grid size, from which the inclusive edges and a normalised rectangle are derived.
 */
using TelreRex.UICommon;

namespace TelreRex.Client.SDK;

public class GridCell
{
    public int RowIndex { get; set; }
    public int ColumnIndex { get; set; }
    public int Group { get; set; }
    public int GridHeight { get; set; }
    public int GridWidth { get; set; }
    public int Height { get; set; }
    public int Width { get; set; }

    public int Left => ColumnIndex;
    /// <summary>
    /// Edges are inclusive: a cell at column 2 with width 3 has Right 4.
    /// </summary>
    public int Right => Left + Width - 1;
    public int Top => RowIndex;
    public int Bottom => Top + Height - 1;

    public RectD GetRect()
    {
        // Values are fractions of the grid: column 1 with width 2 in a 4-wide grid gives x 0.25
        // and w 0.5.
        var x = (double)ColumnIndex / GridWidth;
        var y = (double)RowIndex / GridHeight;
        var w = (double)Width / GridWidth;
        var h = (double)Height / GridHeight;

        return new RectD(x, y, w, h);
    }

    public override string ToString()
    {
        return $"gr:{Group}; row: {RowIndex}; cln: {ColumnIndex}; w:{Width}; h:{Height}";
    }
}
