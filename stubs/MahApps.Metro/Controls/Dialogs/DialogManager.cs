// Stand-in for MahApps.Metro (not served here): dialogs shown as plain windows owned by the
// window they belong to, the results handed back through tasks.
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MahApps.Metro.Controls.Dialogs;

public static class DialogManager
{
    public static Task<MessageDialogResult> ShowMessageAsync(this MetroWindow window, string title, string message,
        MessageDialogStyle style = MessageDialogStyle.Affirmative, MetroDialogSettings settings = null)
        => ShowMessage(window, title, message, style, settings);

    internal static Task<MessageDialogResult> ShowMessage(Window owner, string title, string message,
        MessageDialogStyle style, MetroDialogSettings settings)
    {
        settings ??= new MetroDialogSettings();
        var result = MessageDialogResult.Canceled;
        var completion = new TaskCompletionSource<MessageDialogResult>(TaskCreationOptions.RunContinuationsAsynchronously);

        var buttons = new ButtonRow(settings.DefaultButtonFocus, chosen => result = chosen);
        buttons.Add(settings.AffirmativeButtonText, MessageDialogResult.Affirmative);
        if (style != MessageDialogStyle.Affirmative)
            buttons.Add(settings.NegativeButtonText, MessageDialogResult.Negative);
        if (style == MessageDialogStyle.AffirmativeAndNegativeAndSingleAuxiliary)
            buttons.Add(settings.FirstAuxiliaryButtonText, MessageDialogResult.FirstAuxiliary);

        var window = CreateWindow(owner, title, Body(message, null, buttons.Panel), closableByUser: true);
        buttons.Window = window;
        window.Closed += (_, _) => completion.TrySetResult(result);
        window.Show();
        return completion.Task;
    }

    internal static Task<string> ShowInput(Window owner, string title, string message, MetroDialogSettings settings)
    {
        settings ??= new MetroDialogSettings();
        var input = new TextBox { Text = settings.DefaultText ?? string.Empty, Margin = new Thickness(0, 8, 0, 0) };
        var result = MessageDialogResult.Canceled;
        var completion = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);

        var buttons = new ButtonRow(MessageDialogResult.Affirmative, chosen => result = chosen);
        buttons.Add(settings.AffirmativeButtonText, MessageDialogResult.Affirmative);
        buttons.Add(settings.NegativeButtonText, MessageDialogResult.Negative);

        var window = CreateWindow(owner, title, Body(message, input, buttons.Panel), closableByUser: true);
        buttons.Window = window;
        window.Loaded += (_, _) => input.Focus();
        window.Closed += (_, _) => completion.TrySetResult(result == MessageDialogResult.Affirmative ? input.Text : null);
        window.Show();
        return completion.Task;
    }

    internal static Task<ProgressDialogController> ShowProgress(Window owner, string title, string message,
        bool isCancelable, MetroDialogSettings settings)
    {
        settings ??= new MetroDialogSettings();
        var progressBar = new ProgressBar { Height = 6, Minimum = 0, Maximum = 1, Margin = new Thickness(0, 8, 0, 0) };
        ProgressDialogController controller = null;

        var buttons = new ButtonRow(MessageDialogResult.Negative, _ => controller.IsCanceled = true);
        if (isCancelable)
            buttons.Add(settings.NegativeButtonText, MessageDialogResult.Negative, closes: false);

        var window = CreateWindow(owner, title, Body(message, progressBar, buttons.Panel), closableByUser: false);
        controller = new ProgressDialogController(window, progressBar);
        window.Closing += (_, e) => e.Cancel = !controller.IsClosing;
        window.Show();
        return Task.FromResult(controller);
    }

    internal static Task ShowDialog(Window owner, BaseMetroDialog dialog)
    {
        var window = CreateWindow(owner, dialog.Title, dialog, closableByUser: false);
        // Like an overlay, a custom dialog is closed only by HideDialog, when its view model is done.
        window.Closing += (_, e) => e.Cancel = window.Content != null;
        window.Show();
        return Task.CompletedTask;
    }

    internal static Task HideDialog(BaseMetroDialog dialog)
    {
        if (Window.GetWindow(dialog) is { } window && window.Content == dialog)
        {
            window.Content = null;
            window.Close();
        }

        return Task.CompletedTask;
    }

    private static Window CreateWindow(Window owner, string title, object content, bool closableByUser)
    {
        var window = new Window
        {
            Title = title ?? string.Empty,
            Content = content,
            SizeToContent = SizeToContent.WidthAndHeight,
            ResizeMode = ResizeMode.NoResize,
            ShowInTaskbar = false,
            MinWidth = 320,
            WindowStartupLocation = owner is { IsLoaded: true } ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen,
        };
        if (owner is { IsLoaded: true })
            window.Owner = owner;
        if (closableByUser)
            window.KeyDown += (_, e) => { if (e.Key == Key.Escape) window.Close(); };
        return window;
    }

    private static FrameworkElement Body(string message, UIElement input, UIElement buttons)
    {
        var body = new StackPanel { Margin = new Thickness(16) };
        body.Children.Add(new TextBlock { Text = message ?? string.Empty, TextWrapping = TextWrapping.Wrap, MaxWidth = 480 });
        if (input != null)
            body.Children.Add(input);
        body.Children.Add(buttons);
        return body;
    }

    /// <summary>
    /// The buttons of a dialog: each records its result and, unless told otherwise, closes the window.
    /// </summary>
    private sealed class ButtonRow(MessageDialogResult defaultButton, Action<MessageDialogResult> choose)
    {
        public StackPanel Panel { get; } = new() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 16, 0, 0) };

        public Window Window { get; set; }

        public void Add(string text, MessageDialogResult result, bool closes = true)
        {
            var button = new Button { Content = text, MinWidth = 80, Margin = new Thickness(8, 0, 0, 0), IsDefault = result == defaultButton };
            button.Click += (_, _) =>
            {
                choose(result);
                if (closes)
                    Window?.Close();
            };
            if (button.IsDefault)
                button.Loaded += (_, _) => button.Focus();
            Panel.Children.Add(button);
        }
    }
}
