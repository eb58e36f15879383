// Stand-in for ToastNotifications (not served here): hands toasts to the lifetime supervisor and
// shows those it lets appear in a window of their own.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ToastNotifications.Core;

namespace ToastNotifications;

public class Notifier : IDisposable
{
    private readonly NotifierConfiguration _configuration = new();
    private readonly StackPanel _stack = new();
    private Window _window;

    public Notifier(Action<NotifierConfiguration> configureAction)
    {
        configureAction(_configuration);
        _configuration.Dispatcher ??= Application.Current?.Dispatcher;
        _configuration.LifetimeSupervisor.ShowNotificationRequested += OnShowNotificationRequested;
        _configuration.LifetimeSupervisor.CloseNotificationRequested += OnCloseNotificationRequested;
    }

    /// <summary>
    /// Creates the toast and passes it to the lifetime supervisor, on the notifier's thread.
    /// </summary>
    public void Notify<TMessage>(Func<INotification> createNotification)
        => OnDispatcher(() => _configuration.LifetimeSupervisor.PushNotification(createNotification()));

    public void Dispose()
    {
        _configuration.LifetimeSupervisor.ShowNotificationRequested -= OnShowNotificationRequested;
        _configuration.LifetimeSupervisor.CloseNotificationRequested -= OnCloseNotificationRequested;
        OnDispatcher(() =>
        {
            _stack.Children.Clear();
            _window?.Close();
            _window = null;
        });
    }

    private void OnShowNotificationRequested(object sender, ShowNotificationEventArgs e) => OnDispatcher(() =>
    {
        var part = e.Notification.DisplayPart;
        part.Width = _configuration.DisplayOptions.Width;
        part.Margin = new Thickness(0, 2, 0, 2);
        if (_configuration.PositionProvider?.StacksDownward == false)
            _stack.Children.Insert(0, part);
        else
            _stack.Children.Add(part);
        EnsureWindow().Show();
    });

    private void OnCloseNotificationRequested(object sender, CloseNotificationEventArgs e) => OnDispatcher(() =>
    {
        _stack.Children.Remove(e.Notification.DisplayPart);
        if (_stack.Children.Count == 0)
            _window?.Hide();
    });

    private Window EnsureWindow()
    {
        if (_window != null)
            return _window;

        _window = new Window
        {
            Content = _stack,
            SizeToContent = SizeToContent.WidthAndHeight,
            WindowStyle = WindowStyle.None,
            AllowsTransparency = true,
            Background = Brushes.Transparent,
            ShowInTaskbar = false,
            ShowActivated = false,
            ResizeMode = ResizeMode.NoResize,
            Topmost = _configuration.DisplayOptions.TopMost,
        };
        _window.SizeChanged += (_, _) => Place();
        return _window;
    }

    private void Place()
    {
        if (_configuration.PositionProvider == null)
            return;

        var position = _configuration.PositionProvider.GetPosition(_window.ActualWidth, _window.ActualHeight);
        _window.Left = position.X;
        _window.Top = position.Y;
    }

    private void OnDispatcher(Action action)
    {
        var dispatcher = _configuration.Dispatcher;
        if (dispatcher == null || dispatcher.CheckAccess())
            action();
        else
            dispatcher.Invoke(action);
    }
}
