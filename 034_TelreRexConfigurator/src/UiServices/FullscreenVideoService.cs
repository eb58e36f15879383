/*
 * Opens a maximized, borderless modal window, owned by the main window, that plays a clone of the
 * given video view model, and pauses the original player while the window is open. The window's
 * Closed event and direct calls to CloseFullscreen both end in CloseFullscreen, which restarts the
 * original player and clears the stored window and view model.
 */
using TelreRex.ConfiguratorCore.Services;
using TelreRex.Configurator.ViewModels;
using TelreRex.Configurator.Views;
using System.Windows;

namespace TelreRex.Configurator.UiServices;

internal class FullscreenVideoService : IFullscreenVideoService
{
    private Window? _currentWindow;
    private IFullscreenVideoViewModel? _currentOriginalViewModel;

    public bool IsFullscreenOpen => _currentWindow is not null;

    public void ShowFullscreen(IFullscreenVideoViewModel originalViewModel)
    {
        if (IsFullscreenOpen || originalViewModel == null)
            return;

        _currentOriginalViewModel = originalViewModel;
        _currentOriginalViewModel.StopPlayer();

        Window ownerWindow = Application.Current.MainWindow;

        _currentWindow = new VideoPlayerWindow
        {
            Owner = ownerWindow,
            DataContext = originalViewModel.Clone(),
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
            ResizeMode = ResizeMode.NoResize,
            WindowStyle = WindowStyle.None,
            WindowState = WindowState.Maximized
        };

        _currentWindow.Closed += CurrentWindow_Closed;
        
        // ShowDialog blocks until the window closes, and by then the Closed handler has already
        // reset the state.
        _currentWindow.ShowDialog();
    }

    private void CurrentWindow_Closed(object? sender, EventArgs e)
    {
        CloseFullscreen();
    }

    public void CloseFullscreen()
    {
        if (_currentWindow is not null)
        {
            // Unsubscribing first keeps Close from raising Closed back into this method.
            _currentWindow.Closed -= CurrentWindow_Closed;
            _currentWindow.Close();
        }

        _currentOriginalViewModel?.StartPlayer();

        _currentWindow = null;
        _currentOriginalViewModel = null;
    }
}
