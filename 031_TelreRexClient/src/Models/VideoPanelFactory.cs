/*
 * Builds video panels, each with a name and a grid of empty cells. The default set has five grid
 * sizes from 1×1 to 5×5, and the archive-mode set has the 3×3, 2×2 and 4×4 ones.
 */
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

public static class VideoPanelFactory
{
    /// <summary>
    /// These limits are not checked by any method in this class.
    /// </summary>
    public const int MaxGridColumns = 16;
    public const int MaxGridRows = 16;

    public static IReadOnlyList<VideoPanel> CreateDefaultPanels()
    {
        return
        [
            CreateEmptyPanel("Вид 1", 3, 3),
            CreateEmptyPanel("Вид 2", 2, 2),
            CreateEmptyPanel("Вид 3", 1, 1),
            CreateEmptyPanel("Вид 4", 4, 4),
            CreateEmptyPanel("Вид 5", 5, 5),
        ];
    }

    public static IReadOnlyList<VideoPanel> CreateArchiveModeDefaultPanels()
    {
        return [
            CreateEmptyPanel("Вид 1", 3, 3),
            CreateEmptyPanel("Вид 2", 2, 2),
            CreateEmptyPanel("Вид 4", 4, 4),
        ];
    }

    /// <summary>
    /// The width and height are passed to a new CellGrid without any checking.
    /// </summary>
    public static VideoPanel CreateEmptyPanel(string name, int w, int h) =>
        CreateEmptyPanel(name, new CellGrid(w, h));

    public static VideoPanel CreateEmptyPanel(string name, CellGrid grid)
    {
        // The array length follows grid.CellCount, and every slot gets its own VideoCell.Empty()
        // result.
        VideoCell[] videoCells = new VideoCell[grid.CellCount];
        for (var i = 0; i < grid.CellCount; i++)
            videoCells[i] = VideoCell.Empty();

        return new VideoPanel(name, videoCells, grid);
    }
}
