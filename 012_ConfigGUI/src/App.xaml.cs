using System.Windows;
using ConfigGUI.Model.Data;
using ConfigGUI.View;
using ConfigGUI.ViewModel;

namespace ConfigGUI;

/// <summary>
/// The program's start: the settings file (DataModel) and the main window with its view model,
/// which opens the navigation view and, in it, the server list.
/// </summary>
public partial class App : Application
{
    private MainWindowViewModel? _mainWindowViewModel;

    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);

        var window = new MainWindow();
        _mainWindowViewModel = new MainWindowViewModel();
        _mainWindowViewModel.Initialize(window, new DataModel());
        MainWindow = window;
        window.Show();
    }

    protected override void OnExit(ExitEventArgs e)
    {
        _mainWindowViewModel?.Dispose();
        base.OnExit(e);
    }
}
