// Stand-in for MahApps.Metro (not served here): the handle of an open progress dialog.
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.Controls.Dialogs;

public class ProgressDialogController
{
    private readonly Window _window;
    private readonly ProgressBar _progressBar;
    private readonly TaskCompletionSource<object> _closed = new(TaskCreationOptions.RunContinuationsAsynchronously);

    internal ProgressDialogController(Window window, ProgressBar progressBar)
    {
        _window = window;
        _progressBar = progressBar;
        _window.Closed += (_, _) => _closed.TrySetResult(null);
    }

    /// <summary>
    /// True once the user has pressed the cancel button of a cancelable dialog.
    /// </summary>
    public bool IsCanceled { get; internal set; }

    internal bool IsClosing { get; private set; }

    /// <summary>
    /// The bar shows activity without a value.
    /// </summary>
    public void SetIndeterminate() => _window.Dispatcher.Invoke(() => _progressBar.IsIndeterminate = true);

    /// <summary>
    /// Closes the dialog; the task ends once its window is closed.
    /// </summary>
    public Task CloseAsync()
    {
        _window.Dispatcher.Invoke(() =>
        {
            IsClosing = true;
            _window.Close();
        });
        return _closed.Task;
    }
}
