/*
 * Window helpers: an extension that restores and raises a window, and a factory that builds a
 * window bound to a given Catel view model.
 */
using System.Windows;
using Catel.MVVM;

namespace TelreRex.Client.Services
{
    internal static class WindowHelper
    {
        public static void BringToForeground(this Window window)
        {
            // A minimized or hidden window is shown and restored before activation, because
            // activating it alone would leave it out of view.
            if (window.WindowState == WindowState.Minimized || window.Visibility == Visibility.Hidden)
            {
                window.Show();
                window.WindowState = WindowState.Normal;
            }

            // According to some sources these steps gurantee that an app will be brought to foreground.
            window.Activate();
            // Setting Topmost on and then off lifts the window above others without leaving it
            // pinned on top.
            window.Topmost = true;
            window.Topmost = false;
            window.Focus();
        }

        public static TWindow CreateWindow<TWindow>(IViewModel viewModel) where TWindow : Window
        {
            // Builds the window through Catel's view helper, which attaches the given view model.
            return ViewHelper.ConstructViewWithViewModel<TWindow>(typeof(TWindow), viewModel);
        }
    }
}
