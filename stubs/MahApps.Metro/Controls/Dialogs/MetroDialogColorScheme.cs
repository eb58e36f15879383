// Stand-in for MahApps.Metro (not served here): the colours of a dialog.
namespace MahApps.Metro.Controls.Dialogs;

public enum MetroDialogColorScheme
{
    /// <summary>
    /// The colours of the application's theme; the plain dialog windows here take the system's.
    /// </summary>
    Theme,
}
