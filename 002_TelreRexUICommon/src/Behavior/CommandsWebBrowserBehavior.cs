/*
 * Exposes a WebBrowser's back and forward navigation as Catel commands. The behavior creates the
 * commands itself when attached and assigns them to its own dependency properties, where bindings
 * can pick them up. After each navigation it raises can-execute changes on both, so their enabled
 * state follows the browser's history.
 */
using System.Windows;
using System.Windows.Controls;
using Catel.MVVM;
using Microsoft.Xaml.Behaviors;

namespace TelreRex.UICommon.Behavior;

public class CommandsWebBrowserBehavior : Behavior<WebBrowser>
{
    public static readonly DependencyProperty GoBackCommandProperty =
        DependencyProperty.Register(nameof(GoBackCommand), typeof(Command), typeof(CommandsWebBrowserBehavior),
            new PropertyMetadata(null));

    public static readonly DependencyProperty GoForwardCommandProperty =
        DependencyProperty.Register(nameof(GoForwardCommand), typeof(Command), typeof(CommandsWebBrowserBehavior),
            new PropertyMetadata(null));

    public Command GoBackCommand
    {
        get => (Command)GetValue(GoBackCommandProperty);
        set => SetValue(GoBackCommandProperty, value);
    }

    public Command GoForwardCommand
    {
        get => (Command)GetValue(GoForwardCommandProperty);
        set => SetValue(GoForwardCommandProperty, value);
    }

    protected override void OnAttached()
    {
        base.OnAttached();
        if (AssociatedObject != null)
        {
            // Any command already in these properties is overwritten here. The can-execute lambdas
            // read CanGoForward and CanGoBack live on each query.
            GoForwardCommand =
                new Command(AssociatedObject.GoForward, () => AssociatedObject.CanGoForward);
            GoBackCommand = new Command(AssociatedObject.GoBack, () => AssociatedObject.CanGoBack);
            AssociatedObject.Navigated += OnWebBrowserNavigated;
        }
    }

    private void OnWebBrowserNavigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
    {
        // Null-conditional because a binding can set the properties back to null after attach.
        GoBackCommand?.RaiseCanExecuteChanged();
        GoForwardCommand?.RaiseCanExecuteChanged();
    }

    protected override void OnDetaching()
    {
        if (AssociatedObject != null)
        {
            AssociatedObject.Navigated -= OnWebBrowserNavigated;
        }

        base.OnDetaching();
    }
}
