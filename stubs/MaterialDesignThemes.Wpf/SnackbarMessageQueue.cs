// Stand-in for MaterialDesignThemes (not served here): shows queued messages one at a time, each
// for a few seconds, on the loaded Snackbar that is bound to the queue.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace MaterialDesignThemes.Wpf;

public class SnackbarMessageQueue : ISnackbarMessageQueue, IDisposable
{
    private static readonly TimeSpan MessageDuration = TimeSpan.FromSeconds(3);

    private readonly Queue<object> _pending = new();
    private List<Snackbar> _snackbars;
    private Dispatcher _dispatcher;
    private DispatcherTimer _timer;
    private Snackbar _showing;
    private bool _disposed;

    /// <summary>
    /// The application's dispatcher, taken when the queue is first used: a queue that a view model
    /// makes needs no dispatcher (nor WPF) until a snackbar shows it.
    /// </summary>
    private Dispatcher QueueDispatcher => _dispatcher ??= Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher;

    /// <summary>
    /// May be called from any thread; a disposed queue drops the message.
    /// </summary>
    public void Enqueue(object content) => OnDispatcher(() =>
    {
        if (_disposed)
            return;
        _pending.Enqueue(content);
        ShowNext();
    });

    /// <summary>
    /// Drops the messages that wait; the one on screen runs its time.
    /// </summary>
    public void Clear() => OnDispatcher(() => _pending.Clear());

    public void Dispose() => OnDispatcher(() =>
    {
        _disposed = true;
        _pending.Clear();
        HideCurrent();
    });

    internal void Register(Snackbar snackbar) => OnDispatcher(() =>
    {
        _snackbars ??= new();
        _snackbars.Remove(snackbar);
        _snackbars.Add(snackbar);
        ShowNext();
    });

    internal void Unregister(Snackbar snackbar) => OnDispatcher(() =>
    {
        _snackbars?.Remove(snackbar);
        if (_showing == snackbar)
            HideCurrent();
    });

    private void ShowNext()
    {
        if (_disposed || _showing != null || _pending.Count == 0 || _snackbars is not { Count: > 0 })
            return;

        _showing = _snackbars.Last();
        _showing.Show(_pending.Dequeue());
        _timer ??= new DispatcherTimer(MessageDuration, DispatcherPriority.Normal, (_, _) => HideCurrent(), QueueDispatcher);
        _timer.Start();
    }

    private void HideCurrent()
    {
        _timer?.Stop();
        _showing?.Hide();
        _showing = null;
        ShowNext();
    }

    private void OnDispatcher(Action action)
    {
        if (QueueDispatcher.CheckAccess())
            action();
        else
            QueueDispatcher.BeginInvoke(action);
    }
}
