using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using TelreRex.Client;
using TelreRex.UICommon;

namespace TelreRex.ClientCore.Helpers;

/// <summary>
/// Writes a cell's frame into the snapshots folder as a file of the chosen format, with the
/// watermark and the cell's title and time drawn on it when asked; a name already taken gets a number.
/// </summary>
public sealed class SnapshotSaver
{
    public BitmapSource Image { get; init; } = null!;

    public DateTime Timestamp { get; init; }

    public string? Title { get; init; }

    public bool DrawTitles { get; init; }

    public bool DoWatermark { get; init; }

    public string? WatermarkText { get; init; }

    public ImageFileFormat Format { get; init; }

    /// <summary>
    /// The path of the file written.
    /// </summary>
    public string SaveToFile(string directory)
    {
        var image = Image ?? throw new InvalidOperationException("No image to save.");
        // As for saved events: the watermark first, the text over it.
        if (DoWatermark)
            image = WatermarkCreator.DrawWatermark(image, new WatermarkOptions(WatermarkText ?? string.Empty, 0.05, 200, 200, 5, 3));
        if (DrawTitles)
            image = image.DrawText($"{Title} {Timestamp:dd.MM.yyyy HH:mm:ss}", new Point(8, 8));

        Directory.CreateDirectory(directory);
        var extension = Format.Extension();
        var existNames = Directory.EnumerateFiles(directory, "*." + extension, SearchOption.TopDirectoryOnly)
            .Select(Path.GetFileNameWithoutExtension).ToArray();
        var name = existNames.GetUniqueName($"{Title}_{Timestamp:yyyy-MM-dd HH-mm-ss_fff}".ToValidFileName());
        var path = Path.Combine(directory, name + "." + extension);
        using (var stream = File.Create(path))
            image.SaveTo(stream, Format);
        return path;
    }
}
