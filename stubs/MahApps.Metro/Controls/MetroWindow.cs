// Stand-in for MahApps.Metro (not served here): MetroWindow as a plain WPF window whose title bar
// and borders follow ShowTitleBar and UseNoneWindowStyle.
using System.Windows;

namespace MahApps.Metro.Controls;

public class MetroWindow : Window
{
    public static readonly DependencyProperty UseNoneWindowStyleProperty = DependencyProperty.Register(
        nameof(UseNoneWindowStyle), typeof(bool), typeof(MetroWindow),
        new PropertyMetadata(false, OnWindowStyleChanged));

    public static readonly DependencyProperty ShowTitleBarProperty = DependencyProperty.Register(
        nameof(ShowTitleBar), typeof(bool), typeof(MetroWindow),
        new PropertyMetadata(true, OnWindowStyleChanged));

    public static readonly DependencyProperty IgnoreTaskbarOnMaximizeProperty = DependencyProperty.Register(
        nameof(IgnoreTaskbarOnMaximize), typeof(bool), typeof(MetroWindow), new PropertyMetadata(false));

    public static readonly DependencyProperty ShowSystemMenuOnRightClickProperty = DependencyProperty.Register(
        nameof(ShowSystemMenuOnRightClick), typeof(bool), typeof(MetroWindow), new PropertyMetadata(true));

    /// <summary>
    /// No title bar and no borders: with WindowState Maximized the window covers the whole screen.
    /// </summary>
    public bool UseNoneWindowStyle
    {
        get => (bool)GetValue(UseNoneWindowStyleProperty);
        set => SetValue(UseNoneWindowStyleProperty, value);
    }

    public bool ShowTitleBar
    {
        get => (bool)GetValue(ShowTitleBarProperty);
        set => SetValue(ShowTitleBarProperty, value);
    }

    /// <summary>
    /// Whether a maximized window may cover the taskbar. A plain window does so exactly when it has
    /// no window style, which is how UseNoneWindowStyle is used with it.
    /// </summary>
    public bool IgnoreTaskbarOnMaximize
    {
        get => (bool)GetValue(IgnoreTaskbarOnMaximizeProperty);
        set => SetValue(IgnoreTaskbarOnMaximizeProperty, value);
    }

    /// <summary>
    /// Whether a right click on the title bar opens the system menu; a plain window leaves that to
    /// the system's title bar, which is gone while the window has no window style.
    /// </summary>
    public bool ShowSystemMenuOnRightClick
    {
        get => (bool)GetValue(ShowSystemMenuOnRightClickProperty);
        set => SetValue(ShowSystemMenuOnRightClickProperty, value);
    }

    /// <summary>
    /// Where the window's placement is kept between runs; the owner of the settings loads and saves it.
    /// </summary>
    public IWindowPlacementSettings WindowPlacementSettings { get; set; }

    private static void OnWindowStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var window = (MetroWindow)d;
        window.WindowStyle = window.UseNoneWindowStyle || !window.ShowTitleBar
            ? WindowStyle.None
            : WindowStyle.SingleBorderWindow;

        // A maximized window takes its bounds when it is maximized, so it is maximized again to
        // cover, or leave free, the taskbar under its new style.
        if (window.WindowState == WindowState.Maximized)
        {
            window.WindowState = WindowState.Normal;
            window.WindowState = WindowState.Maximized;
        }
    }
}
