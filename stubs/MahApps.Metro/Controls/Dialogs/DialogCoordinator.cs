// Stand-in for MahApps.Metro (not served here): finds the window of a view model and shows the
// dialog there, through DialogManager.
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;

namespace MahApps.Metro.Controls.Dialogs;

public class DialogCoordinator : IDialogCoordinator
{
    public static readonly IDialogCoordinator Instance = new DialogCoordinator();

    public Task<MessageDialogResult> ShowMessageAsync(object context, string title, string message,
        MessageDialogStyle style = MessageDialogStyle.Affirmative, MetroDialogSettings settings = null)
        => OnUiThread(() => DialogManager.ShowMessage(FindWindow(context), title, message, style, settings));

    public Task<string> ShowInputAsync(object context, string title, string message, MetroDialogSettings settings = null)
        => OnUiThread(() => DialogManager.ShowInput(FindWindow(context), title, message, settings));

    public Task<ProgressDialogController> ShowProgressAsync(object context, string title, string message,
        bool isCancelable = false, MetroDialogSettings settings = null)
        => OnUiThread(() => DialogManager.ShowProgress(FindWindow(context), title, message, isCancelable, settings));

    public Task ShowMetroDialogAsync(object context, BaseMetroDialog dialog, MetroDialogSettings settings = null)
        => OnUiThread(() => DialogManager.ShowDialog(FindWindow(context), dialog));

    public Task HideMetroDialogAsync(object context, BaseMetroDialog dialog, MetroDialogSettings settings = null)
        => OnUiThread(() => DialogManager.HideDialog(dialog));

    /// <summary>
    /// Dialogs are windows, so they are made on the application's thread whatever thread asks.
    /// </summary>
    private static Task<T> OnUiThread<T>(System.Func<Task<T>> show)
    {
        var dispatcher = Application.Current?.Dispatcher;
        return dispatcher == null || dispatcher.CheckAccess() ? show() : dispatcher.Invoke(show);
    }

    private static Task OnUiThread(System.Func<Task> show)
    {
        var dispatcher = Application.Current?.Dispatcher;
        return dispatcher == null || dispatcher.CheckAccess() ? show() : dispatcher.Invoke(show);
    }

    /// <summary>
    /// The window that is the context or shows it (as its own or an inner element's DataContext);
    /// else the active window, else the main window.
    /// </summary>
    internal static Window FindWindow(object context)
    {
        var windows = Application.Current?.Windows.OfType<Window>().ToList();
        if (windows == null || windows.Count == 0)
            return null;

        return windows.FirstOrDefault(w => ReferenceEquals(w, context) || ReferenceEquals(w.DataContext, context))
               ?? windows.FirstOrDefault(w => Shows(w, context))
               ?? windows.FirstOrDefault(w => w.IsActive)
               ?? Application.Current.MainWindow;
    }

    private static bool Shows(DependencyObject element, object context)
    {
        if (element is FrameworkElement { DataContext: { } dataContext } && ReferenceEquals(dataContext, context))
            return true;

        var count = VisualTreeHelper.GetChildrenCount(element);
        for (var i = 0; i < count; i++)
        {
            if (Shows(VisualTreeHelper.GetChild(element, i), context))
                return true;
        }

        return false;
    }
}
