// Stand-in for MahApps.Metro (not served here): dialogs shown over the window of a view model.
using System.Threading.Tasks;

namespace MahApps.Metro.Controls.Dialogs;

/// <summary>
/// Each method takes a context, the view model (or window) whose window the dialog belongs to.
/// </summary>
public interface IDialogCoordinator
{
    Task<MessageDialogResult> ShowMessageAsync(object context, string title, string message,
        MessageDialogStyle style = MessageDialogStyle.Affirmative, MetroDialogSettings settings = null);

    /// <summary>
    /// The text entered, or null when the dialog is cancelled.
    /// </summary>
    Task<string> ShowInputAsync(object context, string title, string message, MetroDialogSettings settings = null);

    Task<ProgressDialogController> ShowProgressAsync(object context, string title, string message,
        bool isCancelable = false, MetroDialogSettings settings = null);

    /// <summary>
    /// Shows a custom dialog; it stays until HideMetroDialogAsync.
    /// </summary>
    Task ShowMetroDialogAsync(object context, BaseMetroDialog dialog, MetroDialogSettings settings = null);

    Task HideMetroDialogAsync(object context, BaseMetroDialog dialog, MetroDialogSettings settings = null);
}
