using System.Windows;

namespace ConfigGUI.View;

/// <summary>
/// The main window: its ContentArea shows the navigation view, and dialogs open over it.
/// </summary>
public partial class MainWindow : Window
{
    public MainWindow() => InitializeComponent();
}
