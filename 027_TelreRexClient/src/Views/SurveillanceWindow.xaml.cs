using System.Windows;
using System.Windows.Media.Animation;
using Catel.IoC;
using TelreRex.Client.ViewModels;
using TelreRex.UICommon;

namespace TelreRex.Client.Views;

/// <summary>
/// The main window: one on each monitor that shows one (WindowManager), with the workspace of its
/// SurveillanceViewModel.
/// </summary>
public partial class SurveillanceWindow : MahAppsWindow
{
    public SurveillanceWindow()
    {
        InitializeComponent();

        // The keys pressed in the window run the hot keys' bindings while it is open.
        var hotKeysManager = this.GetDependencyResolver().Resolve<IHotKeysManager>();
        var keyboard = new KeyboardSettingsHotKeyInputProvider(this);
        hotKeysManager.AddProvider(keyboard);
        Closed += (_, _) =>
        {
            hotKeysManager.RemoveProvider(keyboard);
            keyboard.Dispose();
        };
        // The workspace, its widgets, panels and cells take the hot keys only while this window is active.
        Activated += (_, _) => ((SurveillanceViewModel)DataContext).Workspace.IsWindowActive = true;
        Deactivated += (_, _) => ((SurveillanceViewModel)DataContext).Workspace.IsWindowActive = false;
    }

    /// <summary>
    /// Fades the window in once, so that the user sees which window the hot key activated.
    /// </summary>
    public void Animate()
    {
        BeginAnimation(OpacityProperty, new DoubleAnimation(0.4, 1, new Duration(TimeSpan.FromMilliseconds(300))));
    }
}
