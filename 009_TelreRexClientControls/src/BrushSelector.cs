/*
 * Maps a recording's content flags to one of four shared brushes for a timeline, picking one
 * colour by flag priority, or returns null when no flag is set.
 */
using System.Windows.Media;
using static TelreRex.Client.Controls.Timeline;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Controls;

public class BrushSelector: IBrushSelector
{
    private static readonly Brush MaterialRed = new SolidColorBrush(Color.FromRgb(0xD5, 0x00, 0x00));
    private static readonly Brush MaterialBlue = new SolidColorBrush(Color.FromRgb(0x29, 0x62, 0xFF));
    private static readonly Brush MaterialGreen = new SolidColorBrush(Color.FromRgb(0x00, 0xC8, 0x53));
    private static readonly Brush BackupBrush = new SolidColorBrush(Color.FromRgb(0xF7, 0xD7, 0x28));

    /// <summary>
    /// Freezing makes the shared static brushes unmodifiable, which WPF requires before a brush can
    /// be used from threads other than the one that created it.
    /// </summary>
    static BrushSelector()
    {
        MaterialRed.Freeze();
        MaterialBlue.Freeze();
        MaterialGreen.Freeze();
        BackupBrush.Freeze();
    }

    /// <summary>
    /// The checks run by priority, so Backup beats Alarm and Alarm beats Motion. Alarm|Motion draws
    /// red.
    /// </summary>
    public Brush? SelectBrush(RecordingContent state)
    {
        if ((state & RecordingContent.Backup) != 0)
            return BackupBrush;

        if ((state & RecordingContent.Alarm) != 0)
            return MaterialRed;

        if ((state & RecordingContent.Motion) != 0)
            return MaterialBlue;

        // Any other nonzero flag combination falls through to green; a state of zero matches
        // nothing and returns null, so nothing is drawn.
        if (state > 0)
            return MaterialGreen;

        return null;
    }
}
