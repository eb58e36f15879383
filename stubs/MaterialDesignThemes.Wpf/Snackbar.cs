// Stand-in for MaterialDesignThemes (not served here): a bar that shows the messages of its
// MessageQueue while it is loaded.
using System.Windows;
using System.Windows.Controls;

namespace MaterialDesignThemes.Wpf;

public class Snackbar : Control
{
    public static readonly DependencyProperty MessageQueueProperty = DependencyProperty.Register(
        nameof(MessageQueue), typeof(SnackbarMessageQueue), typeof(Snackbar),
        new PropertyMetadata(null, OnMessageQueueChanged));

    public static readonly DependencyProperty MessageProperty = DependencyProperty.Register(
        nameof(Message), typeof(object), typeof(Snackbar), new PropertyMetadata(null));

    public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register(
        nameof(IsActive), typeof(bool), typeof(Snackbar), new PropertyMetadata(false));

    static Snackbar()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(Snackbar), new FrameworkPropertyMetadata(typeof(Snackbar)));
    }

    public Snackbar()
    {
        Loaded += (_, _) => MessageQueue?.Register(this);
        Unloaded += (_, _) => MessageQueue?.Unregister(this);
    }

    public SnackbarMessageQueue MessageQueue
    {
        get => (SnackbarMessageQueue)GetValue(MessageQueueProperty);
        set => SetValue(MessageQueueProperty, value);
    }

    /// <summary>
    /// The message on screen.
    /// </summary>
    public object Message
    {
        get => GetValue(MessageProperty);
        private set => SetValue(MessageProperty, value);
    }

    /// <summary>
    /// True while a message is on screen.
    /// </summary>
    public bool IsActive
    {
        get => (bool)GetValue(IsActiveProperty);
        private set => SetValue(IsActiveProperty, value);
    }

    internal void Show(object message)
    {
        Message = message;
        IsActive = true;
    }

    internal void Hide()
    {
        IsActive = false;
        Message = null;
    }

    private static void OnMessageQueueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var snackbar = (Snackbar)d;
        ((SnackbarMessageQueue)e.OldValue)?.Unregister(snackbar);
        if (snackbar.IsLoaded)
            ((SnackbarMessageQueue)e.NewValue)?.Register(snackbar);
    }
}
