// Stand-in for MahApps.Metro (not served here): the texts and choices of one dialog.
namespace MahApps.Metro.Controls.Dialogs;

public class MetroDialogSettings
{
    public string AffirmativeButtonText { get; set; } = "OK";

    public string NegativeButtonText { get; set; } = "Cancel";

    public string FirstAuxiliaryButtonText { get; set; } = "Cancel";

    /// <summary>
    /// The text an input dialog starts with.
    /// </summary>
    public string DefaultText { get; set; } = string.Empty;

    /// <summary>
    /// The button that Enter presses.
    /// </summary>
    public MessageDialogResult DefaultButtonFocus { get; set; } = MessageDialogResult.Affirmative;

    /// <summary>
    /// Kept for the callers; the plain dialog windows here open and close without animation.
    /// </summary>
    public bool AnimateShow { get; set; } = true;

    /// <summary>
    /// Kept for the callers; the plain dialog windows here open and close without animation.
    /// </summary>
    public bool AnimateHide { get; set; } = true;

    public MetroDialogColorScheme ColorScheme { get; set; } = MetroDialogColorScheme.Theme;
}
