// Stand-in for MahApps.Metro (not served here): the button that closed a message dialog.
namespace MahApps.Metro.Controls.Dialogs;

public enum MessageDialogResult
{
    /// <summary>
    /// The dialog was closed without a button (Escape or the window's close box).
    /// </summary>
    Canceled = -1,
    Negative = 0,
    Affirmative = 1,
    FirstAuxiliary = 2,
}
