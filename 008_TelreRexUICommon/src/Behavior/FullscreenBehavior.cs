/*
 * Switches a MahApps MetroWindow between fullscreen and its normal framed state as IsFullscreen
 * changes, recording the window state on entry so that leaving can return to maximized or normal.
 * Once the window's native handle exists, a message hook filters system commands. It blocks
 * minimize when CanMinimize is false or the window is fullscreen, maximize when CanMaximize is
 * false, and restore while a fullscreen window is maximized. The hook is added only if
 * SourceInitialized fires after the behavior attaches.
 */
using Microsoft.Xaml.Behaviors;
using MahApps.Metro.Controls;
using System;
using System.Windows;
using System.Windows.Interop;

namespace TelreRex.UICommon.Behavior;

public class FullscreenBehavior : Behavior<MetroWindow>
{
    public static readonly DependencyProperty IsFullscreenProperty = DependencyProperty.Register
        (nameof(IsFullscreen), typeof(bool), typeof(FullscreenBehavior),
            new PropertyMetadata(false, OnIsFullscreenChanged));

    /// <summary>
    /// The property is registered on this type only, so the cast holds.
    /// </summary>
    private static void OnIsFullscreenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var self = (FullscreenBehavior)d;
        self.OnIsFullscreenChanged(e);
    }

    public bool IsFullscreen
    {
        get => (bool)GetValue(IsFullscreenProperty);
        set => SetValue(IsFullscreenProperty, value);
    }
    
    public static readonly DependencyProperty CanMinimizeProperty = DependencyProperty.Register
        (nameof(CanMinimize), typeof(bool), typeof(FullscreenBehavior),
            new PropertyMetadata(true));

    public bool CanMinimize
    {
        get => (bool)GetValue(CanMinimizeProperty);
        set => SetValue(CanMinimizeProperty, value);
    }
    
    public static readonly DependencyProperty CanMaximizeProperty = DependencyProperty.Register
        (nameof(CanMaximize), typeof(bool), typeof(FullscreenBehavior),
            new PropertyMetadata(true));

    public bool CanMaximize
    {
        get => (bool)GetValue(CanMaximizeProperty);
        set => SetValue(CanMaximizeProperty, value);
    }

    /// <summary>
    /// Does nothing before attachment; OnAttached replays a true value that was set earlier.
    /// </summary>
    private void OnIsFullscreenChanged(DependencyPropertyChangedEventArgs e)
    {
        if (AssociatedObject == null)
        {
            return;
        }

        if (IsFullscreen)
        {
            // Recorded before maximizing, otherwise it would always read Maximized.
            OldWindowState = AssociatedObject.WindowState;
            AssociatedObject.UseNoneWindowStyle = true;
            AssociatedObject.IgnoreTaskbarOnMaximize = true;
            AssociatedObject.WindowState = WindowState.Maximized;
            AssociatedObject.ShowTitleBar = false;
            AssociatedObject.ShowSystemMenuOnRightClick = false;
            AssociatedObject.ResizeMode = ResizeMode.NoResize;
        }
        else
        {
            // Only Maximized is restored; a window that was minimized or normal comes back as
            // Normal.
            var oldState = OldWindowState == WindowState.Maximized ? WindowState.Maximized : WindowState.Normal;
            AssociatedObject.UseNoneWindowStyle = false;
            AssociatedObject.ShowTitleBar = true;
            AssociatedObject.ShowSystemMenuOnRightClick = true;
            AssociatedObject.ResizeMode = ResizeMode.CanResize;
            AssociatedObject.WindowState = oldState;
            AssociatedObject.IgnoreTaskbarOnMaximize = false;
        }
    }

    /// <summary>
    /// Meaningful only after a switch into fullscreen; until then it holds the enum default,
    /// Normal.
    /// </summary>
    private WindowState OldWindowState { get; set; }

    protected override void OnAttached()
    {
        base.OnAttached();

        if (AssociatedObject != null)
        {
            AssociatedObject.SourceInitialized += OnSourceInitialized;

            if (IsFullscreen)
            {
                // A true IsFullscreen set before attachment reached the change handler while no
                // window was attached, so it is applied here with a synthetic false-to-true
                // change.
                OnIsFullscreenChanged(new DependencyPropertyChangedEventArgs(IsFullscreenProperty, false, true));
            }
        }
    }

    protected override void OnDetaching()
    {
        if (AssociatedObject != null)
        {
            AssociatedObject.SourceInitialized -= OnSourceInitialized;
        }

        base.OnDetaching();
    }

    private void OnSourceInitialized(object sender, EventArgs e)
    {
        // A PresentationSource exists only once the native window is created, which
        // SourceInitialized signals.
        var source = PresentationSource.FromVisual(AssociatedObject) as HwndSource;
        source?.AddHook(HandleMessages);
    }
    
    /// <summary>
    /// Win32 system command identifiers; ICON and MINIMIZE share a value, as do MAXIMIZE and ZOOM,
    /// so a case on one name matches the other.
    /// </summary>
    private enum SC
    {
        F_ISSECURE = 0x0001,
        SIZE = 0xF000,
        SEPARATOR = 0xF00F,
        MOVE = 0xF010,
        ICON = 0xF020,
        MINIMIZE = 0xF020,
        MAXIMIZE = 0xF030,
        ZOOM = 0xF030,
        NEXTWINDOW = 0xF040,
        PREVWINDOW = 0xF050,
        CLOSE = 0xF060,
        VSCROLL = 0xF070,
        HSCROLL = 0xF080,
        MOUSEMENU = 0xF090,
        KEYMENU = 0xF100,
        ARRANGE = 0xF110,
        RESTORE = 0xF120,
        TASKLIST = 0xF130,
        SCREENSAVE = 0xF140,
        HOTKEY = 0xF150,
        DEFAULT = 0xF160,
        MONITORPOWER = 0xF170,
        CONTEXTHELP = 0xF180
    }

    private IntPtr HandleMessages(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
    {
        const int WM_SYSCOMMAND = 0x112;
        if (msg == WM_SYSCOMMAND)
        {
            // The low four bits are cleared so that variants of a command compare equal to its
            // base value.
            var command = (SC)wParam.ToInt32() & (SC)0xFFF0;
            switch (command)
            {
                // SC.ICON has the same value as SC.MINIMIZE, so this case and the next catch
                // minimize requests; setting handled keeps the command from reaching default
                // processing.
                case SC.ICON when CanMinimize == false:
                    handled = true;
                    return IntPtr.Zero;
                case SC.ICON when IsFullscreen:
                    handled = true;
                    return IntPtr.Zero;
                case SC.MAXIMIZE when CanMaximize == false:
                    handled = true;
                    return IntPtr.Zero;
                // Restore is swallowed only while fullscreen and maximized, which keeps the
                // fullscreen layout; otherwise it falls through to normal handling.
                case SC.RESTORE:
                    var isMaximized = AssociatedObject.WindowState == WindowState.Maximized;
                    if (IsFullscreen && isMaximized)
                    {
                        handled = true;
                    }

                    break;
            }
        }
        // Every path returns zero; whether a command was blocked is carried by handled alone.
        return IntPtr.Zero;
    }
}
